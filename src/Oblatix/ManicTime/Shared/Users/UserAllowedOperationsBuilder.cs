namespace Oblatix.ManicTime.Shared.Users;

public class UserAllowedOperationsBuilder
{
    private readonly string? _authenticationType;
    private readonly int _currentUserId;
    private readonly bool _isUserCountBelowLicenseLimit;

    public UserAllowedOperationsBuilder(string? authenticationType, int currentUserId, bool isUserCountBelowLicenseLimit)
    {
        _authenticationType = authenticationType;
        _currentUserId = currentUserId;
        _isUserCountBelowLicenseLimit = isUserCountBelowLicenseLimit;
    }

    /// <summary>
    /// No one deletes or archives themselves; an archived user comes back only within the licence's
    /// user limit; passwords of the server's own accounts are reset unless sign-in is Windows.
    /// </summary>
    public IReadOnlySet<ServerUserOperation> Get(ServerUser user)
    {
        var operations = new HashSet<ServerUserOperation>();
        if (user.UserId != _currentUserId)
        {
            operations.Add(ServerUserOperation.Delete);
            if (user.IsActive)
                operations.Add(ServerUserOperation.Archive);
        }
        if (!user.IsActive && _isUserCountBelowLicenseLimit)
            operations.Add(ServerUserOperation.Unarchive);
        if (user.UserType == "ManicTime" && _authenticationType != "Windows")
            operations.Add(ServerUserOperation.ResetPassword);
        return operations;
    }
}
