namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// Which stored users to read; All holds archived users and leaves deleted ones out.
/// </summary>
public record UserDatabaseQuery(bool IncludeArchived, bool IncludeMarkedAsDeleted, string? UserType, string? UserKey, int[]? UserIds)
{
    public static readonly UserDatabaseQuery All = new(true, false, null, null, null);

    public UserDatabaseQuery WithUserTypeAndKey(string userType, string userKey) => this with { UserType = userType, UserKey = userKey };

    public UserDatabaseQuery WithUserIds(params int[] userIds) => this with { UserIds = userIds };
}
