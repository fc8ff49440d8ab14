namespace Oblatix.ManicTime.Shared.Users;

public interface IUserDatabase
{
    Task<ServerUser[]> GetAsync(UserDatabaseQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Inserts the user with the next id when its id is unknown, else replaces the stored one.
    /// </summary>
    Task<ServerUser> SaveAsync(ServerUser user, CancellationToken cancellationToken);

    Task<ServerUser> UpsertAndSetIdAsync(ServerUser user, CancellationToken cancellationToken);

    /// <summary>
    /// Marks the user as deleted.
    /// </summary>
    Task DeleteAsync(int userId, CancellationToken cancellationToken);

    Task<ServerUser[]> ReadManyAsync(Func<ServerUser, bool> filter, Func<IEnumerable<ServerUser>, IEnumerable<ServerUser>> shape, CancellationToken cancellationToken);

    /// <summary>
    /// Finds the user by type and key; null when none is stored.
    /// </summary>
    Task<ServerUser?> SetActiveAsync(ServerUser user, bool isActive, CancellationToken cancellationToken);

    /// <summary>
    /// Sets the password when the stored reset secret is the hash of the given one; null otherwise.
    /// </summary>
    Task<ServerUser?> ResetPasswordAsync(ManicTimeUser user, CancellationToken cancellationToken = default);

    Task<ServerUser?> ResetPasswordHardAsync(ManicTimeUser user, CancellationToken cancellationToken = default);

    Task UpdateDisplayNameAsync(int userId, string name, CancellationToken cancellationToken);

    Task ChangeUserEmailAsync(int userId, string email, CancellationToken cancellationToken);
}
