using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users.UserSources;

/// <summary>
/// A directory account, keyed by its security id; its login is "DOMAIN\login".
/// </summary>
public class WindowsUser : IUserSource
{
    public WindowsUser(string securityId, string login, string fullName, string? email)
    {
        UserKey = securityId;
        Login = login;
        FullName = fullName;
        Email = email;
    }

    public string UserType => "Windows";

    public string UserKey { get; }

    public string Username => Login;

    public string Login { get; }

    public string? AdName => Login;

    public string Name => FullName;

    public string FullName { get; }

    public string? Email { get; }

    public Task<UserDetails> GetUserDetailsAsync(TimeSpan timeout, CancellationToken cancellationToken) =>
        Task.FromResult(new UserDetails(FullName));
}
