/*
 * Resolves user sources to stored server users, creating missing ones and keeping stored usernames
 * in step. The batch method resolves sources one at a time through the single-user method. That
 * method holds a lock keyed by user type and key while it queries, creates or updates, so two
 * concurrent calls for the same user cannot both create it. A new user is saved archived when the
 * non-archived user count is not below the licensed maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService : IUserService
    {
        public async Task<ServerUser[]> GetOrCreateUsersAsync(IEnumerable<IUserSource> userSources, CancellationToken cancellationToken)
        {
            using var _ = Profiler.Task("UserService.GetOrCreateUsersAsync");

            var result = new List<ServerUser>();
            // Sources are resolved one after another, not in parallel, and the result keeps their
            // order.
            foreach (var userSource in userSources)
            {
                var user = await GetOrCreateUserAsync(userSource, cancellationToken).ConfigureAwait(false);
                result.Add(user.ServerUser);
            }

            return result.ToArray();
        }

        public async Task<bool> IsUserCountBelowLicenseLimitAsync(CancellationToken cancellationToken)
        {
            LicenseSnapshot? licenseInfo = _licenseReader.Resolve();

            var currentUsers = await _userDatabase.GetAsync(UserDatabaseQuery.All with { IncludeArchived = false }, cancellationToken).ConfigureAwait(false);
            // Without a license snapshot the limit falls back to one, so with no license and one
            // active user the result is false.
            return currentUsers.Length < (licenseInfo?.Options.MaxCount ?? 1);
        }

        public async Task<GetOrCreateUserResult> GetOrCreateUserAsync(IUserSource userSource, CancellationToken cancellationToken)
        {
            using var _ = Profiler.Task("UserService.GetOrCreateUserAsync");

            using (await _getOrCreateUserLock.LockAsync(UserTypeAndKey.Format(userSource.UserType, userSource.UserKey), cancellationToken).ConfigureAwait(false))
            {
                var query = UserDatabaseQuery.All.WithUserTypeAndKey(userSource.UserType, userSource.UserKey);
                var users = await _userDatabase.GetAsync(query, cancellationToken).ConfigureAwait(false);

                // SingleOrDefault throws if more than one stored user has this type and key.
                var serverUser = users.SingleOrDefault();
                if (serverUser == null)
                {
                    // The check is on the exact type, so a ManicTimeUser source is only ever
                    // looked up, never created, while a subclass would not match and would be
                    // created.
                    if (userSource.GetType() == typeof(ManicTimeUser))
                    {
                        throw new UserNotFoundException();
                    }

                    using var profilerCreateUser = Profiler.Task("CreateUser");

                    var userDetails = await userSource.GetUserDetailsAsync(TimeSpan.FromSeconds(10), cancellationToken);
                    var userType = userSource.UserType;
                    var userKey = userSource.UserKey;
                    var username = userSource.Username ?? "";
                    var userFullname = userDetails.Name ?? "";

                    serverUser = ServerUser.CreateNew(userType, userKey, username, userFullname);

                    // This runs inside the lock before the new user is saved, so the count
                    // excludes it; with a limit of 5 and 5 active users it returns false and the
                    // new user is archived.
                    var couldBeUnarchivedOnUsersCountIncrease = await IsUserCountBelowLicenseLimitAsync(cancellationToken).ConfigureAwait(false);
                    if (!couldBeUnarchivedOnUsersCountIncrease)
                    {
                        serverUser = serverUser.Archive();
                    }

                    serverUser = await _userDatabase.SaveAsync(serverUser, cancellationToken).ConfigureAwait(false);

                    return new GetOrCreateUserResult(serverUser, Created: true);
                }

                // A null source username counts as empty, so it matches a stored empty username
                // and no save happens.
                if (serverUser.Username != (userSource.Username ?? ""))
                {
                    serverUser = await _userDatabase.SaveAsync(serverUser.Update(username: userSource.Username ?? "", serverUser.Name, serverUser.UserKey), cancellationToken).ConfigureAwait(false);
                }

                return new GetOrCreateUserResult(serverUser, Created: false);
            }
        }
    }
}
