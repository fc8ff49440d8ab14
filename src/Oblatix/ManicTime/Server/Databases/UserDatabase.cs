using System.Data.Common;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Databases;

/// <summary>
/// The users, kept in one JSON file (UsersFile): read at start and written after each change, under
/// one lock. A user's type and key, and a user's login, are unique, compared ignoring case.
/// </summary>
public class UserDatabase : IUserDatabase
{
    private readonly string _path;
    private readonly PasswordHasher _passwordHasher;
    private readonly SemaphoreSlim _lock = new(1, 1);
    private readonly List<ServerUser> _users;

    public UserDatabase(IConfiguration configuration, PasswordHasher passwordHasher)
    {
        _path = configuration["UsersFile"];
        _passwordHasher = passwordHasher;
        _users = File.Exists(_path) ? JsonSerializer.Deserialize<List<ServerUser>>(File.ReadAllText(_path)) : new List<ServerUser>();
    }

    public Task<ServerUser[]> GetAsync(UserDatabaseQuery query, CancellationToken cancellationToken = default) =>
        UnderLockAsync(() => _users.Where(u => (query.IncludeMarkedAsDeleted || !u.Deleted)
                && (query.IncludeArchived || u.IsActive)
                && (query.UserType == null || HasTypeAndKey(u, query.UserType, query.UserKey))
                && (query.UserIds == null || query.UserIds.Contains(u.Id)))
            .ToArray(), false, cancellationToken);

    public Task<ServerUser[]> ReadManyAsync(Func<ServerUser, bool> filter, Func<IEnumerable<ServerUser>, IEnumerable<ServerUser>> shape, CancellationToken cancellationToken) =>
        UnderLockAsync(() => shape(_users.Where(u => !u.Deleted).Where(filter)).ToArray(), false, cancellationToken);

    public Task<ServerUser> SaveAsync(ServerUser user, CancellationToken cancellationToken) =>
        UpsertAndSetIdAsync(user, cancellationToken);

    public Task<ServerUser> UpsertAndSetIdAsync(ServerUser user, CancellationToken cancellationToken) =>
        UnderLockAsync(() =>
        {
            if (_users.Any(u => u.Id != user.Id && (HasTypeAndKey(u, user.UserType, user.UserKey) || string.Equals(u.Login, user.Login, StringComparison.OrdinalIgnoreCase))))
                throw new UniqueConstraintException($"A user {UserTypeAndKey.Format(user.UserType, user.UserKey)} already exists.");
            if (user.Id == ServerUser.UnknownUserId)
            {
                user = user with { Id = _users.Select(u => u.Id).DefaultIfEmpty().Max() + 1 };
                _users.Add(user);
            }
            else
            {
                _users[_users.FindIndex(u => u.Id == user.Id)] = user;
            }
            return user;
        }, true, cancellationToken);

    public Task DeleteAsync(int userId, CancellationToken cancellationToken) =>
        UpdateAsync(u => u.Id == userId, u => u with { Deleted = true }, cancellationToken);

    public Task<ServerUser?> SetActiveAsync(ServerUser user, bool isActive, CancellationToken cancellationToken) =>
        UpdateAsync(u => HasTypeAndKey(u, user.UserType, user.UserKey), u => u with { IsActive = isActive }, cancellationToken);

    public Task<ServerUser?> ResetPasswordAsync(ManicTimeUser user, CancellationToken cancellationToken = default) =>
        UpdateAsync(u => HasTypeAndKey(u, user.UserType, user.UserKey) && u.PasswordResetSecret != null
                && u.PasswordResetSecret == SecretHasher.Hash(user.PasswordResetSecret ?? ""),
            u => u.RemoveResetPassword() with { Password = _passwordHasher.HashPassword(user.Password) }, cancellationToken);

    public Task<ServerUser?> ResetPasswordHardAsync(ManicTimeUser user, CancellationToken cancellationToken = default) =>
        UpdateAsync(u => HasTypeAndKey(u, user.UserType, user.UserKey),
            u => u.RemoveResetPassword() with { Password = _passwordHasher.HashPassword(user.Password) }, cancellationToken);

    public Task UpdateDisplayNameAsync(int userId, string name, CancellationToken cancellationToken) =>
        UpdateAsync(u => u.Id == userId, u => u with { Name = name }, cancellationToken);

    public Task ChangeUserEmailAsync(int userId, string email, CancellationToken cancellationToken) =>
        UpdateAsync(u => u.Id == userId, u => u with { Email = email }, cancellationToken);

    private static bool HasTypeAndKey(ServerUser user, string userType, string userKey) =>
        string.Equals(user.UserType, userType, StringComparison.OrdinalIgnoreCase)
        && string.Equals(user.UserKey, userKey, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Replaces the first stored, not deleted user that matches; null when none does.
    /// </summary>
    private Task<ServerUser?> UpdateAsync(Func<ServerUser, bool> match, Func<ServerUser, ServerUser> change, CancellationToken cancellationToken) =>
        UnderLockAsync(() =>
        {
            var index = _users.FindIndex(u => !u.Deleted && match(u));
            if (index < 0)
                return null;
            return _users[index] = change(_users[index]);
        }, true, cancellationToken);

    private async Task<T> UnderLockAsync<T>(Func<T> action, bool write, CancellationToken cancellationToken)
    {
        await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var result = action();
            if (write)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
                await File.WriteAllTextAsync(_path, JsonSerializer.Serialize(_users), CancellationToken.None).ConfigureAwait(false);
            }
            return result;
        }
        finally
        {
            _lock.Release();
        }
    }

    private class UniqueConstraintException : DbException
    {
        public UniqueConstraintException(string message)
            : base(message, (int)DatabaseNativeErrorCode.UniqueConstraintViolation)
        {
        }
    }
}
