namespace Oblatix.ManicTime.Shared.Users;

public static class DomainHelpers
{
    /// <summary>
    /// "DOMAIN\login" gives ("DOMAIN", "login"); without a backslash the domain is empty.
    /// </summary>
    public static (string Domain, string Login) GetDomainAndLoginFromWindowsIdentifier(string windowsIdentifier)
    {
        var index = windowsIdentifier.IndexOf('\\');
        return index < 0 ? ("", windowsIdentifier) : (windowsIdentifier[..index], windowsIdentifier[(index + 1)..]);
    }
}
