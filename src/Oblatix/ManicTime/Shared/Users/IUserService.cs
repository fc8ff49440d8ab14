namespace Oblatix.ManicTime.Shared.Users;

public interface IUserService
{
    /// <summary>
    /// The operations the current user may apply to each listed user, by user id.
    /// </summary>
    Task<Dictionary<int, IReadOnlySet<ServerUserOperation>>> GetAllowedOperationsAsync(IEnumerable<ServerUser> users, int currentUserId, CancellationToken cancellationToken);
}
