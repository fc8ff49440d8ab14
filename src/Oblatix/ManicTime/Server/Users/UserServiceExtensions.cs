/*
 * Single-user form of IUserService.GetAllowedOperationsAsync: it wraps the user in a one-element
 * array and unwraps the lone result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users
{
    public static class UserServiceExtensions
    {
        public static async Task<IReadOnlySet<ServerUserOperation>> GetAllowedOperationsAsync(this IUserService userService, ServerUser user, int currentUserId, CancellationToken cancellationToken = default)
        {
            var allowedOperations = await userService.GetAllowedOperationsAsync(new[] { user }, currentUserId, cancellationToken).ConfigureAwait(false);
            // Single throws unless the batch call returns exactly one entry.
            return allowedOperations.Single().Value;
        }
    }
}
