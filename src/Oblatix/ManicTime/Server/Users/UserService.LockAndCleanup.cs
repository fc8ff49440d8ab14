/*
 * Runs user maintenance against the user database: locking one user with a hashed lock secret,
 * purging references held by users marked deleted, and clearing stale password-reset secrets. Each
 * operation queries users, builds changed records from them, and saves each record on its own.
 */
namespace Oblatix.ManicTime.Server.Users;

using Databases;
using Encryption;
using ManicTime.Security;
using Shared.Enums;
using Shared.ExceptionHandling;
using Shared.ExtensionMethods;
using Shared.Profiling;
using Shared.Users;
using Achievements;
using AppSettings;
using Daemon.Tasks.UserExtension;
using Logging;
using Microsoft.Extensions.Configuration;
using Notifications;
using SpentTimes;
using Tags;
using Teams;

public partial class UserService : IUserService
{
    public async Task<ServerUser> LockUserAsync(IUserSource user, CancellationToken cancellationToken)
    {
        using var trace = Profiler.Task("UserService.LockUserAsync");
        // The cast throws for any source that is not a ManicTimeUser, and a null or empty lock
        // secret is rejected before any database read.
        var manicTimeUser = (ManicTimeUser)user;
        if (String.IsNullOrEmpty(manicTimeUser.LockSecret))
            throw new ArgumentException("LockUser arguments are missing.");
        var existingUsers = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(manicTimeUser.UserType, manicTimeUser.UserKey), cancellationToken).ConfigureAwait(false);
        // Returns null when no user has this type and key, and throws if several do.
        var existingUser = existingUsers.SingleOrDefault();
        if (existingUser == null)
            return null;
        // Only the hash of the secret is stored.
        var lockedUser = existingUser.Lock(SecretHasher.Hash(manicTimeUser.LockSecret));
        await _userDatabase.SaveAsync(lockedUser, cancellationToken).ConfigureAwait(false);
        return lockedUser;
    }

    public async Task RemoveAllDeletedUserReferencesAsync(CancellationToken cancellationToken)
    {
        using var trace = Profiler.Task("UserService.RemoveAllDeletedUserReferences");
        // Users marked as deleted must be included, or the Deleted filter below could not match
        // them.
        var users = await _userDatabase.GetAsync(UserDatabaseQuery.All with { IncludeMarkedAsDeleted = true }, cancellationToken).ConfigureAwait(false);
        foreach (var deletedUser in users.Where(u => u.Deleted))
            await RemoveAllUserReferencesAsync(deletedUser.UserId, cancellationToken);
    }

    public async Task RemoveAllExpiredPasswordResetsAsync(CancellationToken cancellationToken)
    {
        using var trace = Profiler.Task("UserService.RemoveAllExpiredPasswordResetsAsync");
        var users = await _userDatabase.GetAsync(UserDatabaseQuery.All, cancellationToken).ConfigureAwait(false);
        var expiredUsers = users.Where(u =>
        {
            // A secret with no date counts as expired. Otherwise it expires after more than one
            // day by local time: a reset at 10:00 is cleared at 10:01 the next day (about 1.0007
            // days), but not at exactly 10:00.
            if (u.PasswordResetSecret == null)
                return false;
            if (!u.PasswordResetDate.HasValue)
                return true;
            return DateTime.Now.Subtract(u.PasswordResetDate.Value).TotalDays > 1d;
        });
        foreach (var expiredUser in expiredUsers)
            await _userDatabase.SaveAsync(expiredUser.RemoveResetPassword(), cancellationToken).ConfigureAwait(false);
    }
}
