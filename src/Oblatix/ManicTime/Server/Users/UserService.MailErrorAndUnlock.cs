/*
 * Two UserService operations, recording a mail error and unlocking an account, for users who still
 * hold a lock secret. Both load the user from _userDatabase and ask the user object for an updated
 * user. They then save that result back. Unlocking works from a ManicTimeUser built by the caller.
 * The caller proves the lock by sending a checksum that must match one calculated from the stored
 * lock secret. The new password is hashed, while the token and cookie secret are read back from
 * checksum form before saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.Users;
using IUserDatabase = Oblatix.ManicTime.Shared.Users.IUserDatabase;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService : IUserService
    {
        public async Task SetMailErrorAsync(int userId, string? mailError, CancellationToken cancellationToken = default)
        {
            using var _ = Profiler.Task($"{nameof(UserService)}.{nameof(SetMailErrorAsync)}");

            // Querying by one id gives at most one user; SingleOrDefault yields null when none
            // matches and throws if several do.
            var users = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserIds(userId), cancellationToken).ConfigureAwait(false);
            var user = users.SingleOrDefault();
            if (user == null)
                throw new ArgumentException($"User with id {userId} could not be found.");

            // Mail errors are stored only for "ManicTime" users whose lock secret is set; other
            // types or an empty secret raise InvalidOperationException.
            if (user.UserType != "ManicTime")
                throw new InvalidOperationException("Invalid user type");

            if (string.IsNullOrEmpty(user.LockSecret))
                throw new InvalidOperationException("Invalid user active status.");

            user = user.SetMailError(mailError);
            await _userDatabase.SaveAsync(user, cancellationToken).ConfigureAwait(false);
        }

        public async Task<ServerUser?> UnlockUserAsync(IUserSource user, CancellationToken cancellationToken = default)
        {
            using var _ = Profiler.Task($"{nameof(UserService)}.{nameof(UnlockUserAsync)}");

            // The direct cast throws InvalidCastException for any IUserSource that is not a
            // ManicTimeUser.
            var mtUser = (ManicTimeUser)user;
            // All four values are needed below, so a null or empty one fails up front instead of
            // partway through the unlock.
            if (
                string.IsNullOrEmpty(mtUser.LockSecret) ||
                string.IsNullOrEmpty(mtUser.Password) ||
                string.IsNullOrEmpty(mtUser.Token) ||
                string.IsNullOrEmpty(mtUser.CookieSecret)
            )
                throw new ArgumentException($"UnlockUser arguments are missing.");

            var users = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(mtUser.UserType, mtUser.UserKey)).ConfigureAwait(false);
            var dbUser = users.SingleOrDefault();
            // An unknown user, or one with no stored lock secret, yields null just like a wrong
            // secret, so callers see one failure outcome.
            if (dbUser == null || dbUser.LockSecret == null)
                return null;

            // The supplied value is compared against the checksum of the stored secret, not the
            // raw secret.
            if (SecretHasher.CalculateApplicationChecksum(dbUser.LockSecret) != mtUser.LockSecret)
                return null;

            var password = _passwordHasher.HashPassword(mtUser.Password);
            var token = SecretHasher.ReadApplicationChecksum(mtUser.Token);
            var cookieSecret = SecretHasher.ReadApplicationChecksum(mtUser.CookieSecret);

            var unlockedUser = dbUser.Unlock(password, token, cookieSecret);
            // The saved user is returned, so callers get the unlocked state as stored.
            return await _userDatabase.SaveAsync(unlockedUser, cancellationToken).ConfigureAwait(false);
        }
    }
}
