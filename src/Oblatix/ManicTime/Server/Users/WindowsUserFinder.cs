using System.DirectoryServices.AccountManagement;
using System.Runtime.Versioning;
using Oblatix.ManicTime.Server.Users.UserSources;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users;

/// <summary>
/// Looks accounts up in the domain; works on Windows only.
/// </summary>
public class WindowsUserFinder : IWindowsUserFinder
{
    [SupportedOSPlatform("windows")]
    public WindowsUser? GetByLogin(string login)
    {
        var (domain, samAccountName) = DomainHelpers.GetDomainAndLoginFromWindowsIdentifier(login);
        using var context = new PrincipalContext(ContextType.Domain, domain);
        using var principal = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName);
        return principal == null
            ? null
            : new WindowsUser(principal.Sid.Value, $"{domain}\\{principal.SamAccountName}", principal.DisplayName ?? principal.Name, principal.EmailAddress);
    }
}
