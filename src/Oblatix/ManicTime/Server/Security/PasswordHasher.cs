using Microsoft.AspNetCore.Identity;

namespace Oblatix.ManicTime.Server.Security;

public class PasswordHasher
{
    private static readonly PasswordHasher<object> Hasher = new();

    public string HashPassword(string password) => Hasher.HashPassword(null!, password);
}
