using Oblatix.ManicTime.Server.Users.UserSources;

namespace Oblatix.ManicTime.Server.Users;

public interface IWindowsUserFinder
{
    /// <summary>
    /// The directory account of a "DOMAIN\login"; null when there is none.
    /// </summary>
    WindowsUser? GetByLogin(string login);
}
