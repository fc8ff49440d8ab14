/*
 * Handles account-level changes for users: building a local user source, deactivating, resetting
 * passwords, changing email, refreshing a display name from Active Directory, and removing data
 * tied to a user. Public operations mostly check arguments and delegate to _userDatabase. Cleanup
 * resolves its repositories from the Autofac lifetime scope at call time and runs them in one
 * ambient transaction. Two of the cleanup steps log and swallow their own exceptions, so later
 * steps still run.
 */
using Autofac;
using Oblatix.ManicTime.Server.Authentication;
using Oblatix.ManicTime.Server.Authentication.CookieAuthentication;
using Oblatix.ManicTime.Server.Authentication.PasswordHashing;
using Oblatix.ManicTime.Server.Configuration;
using Oblatix.ManicTime.Server.Configuration.ConfigurationStore;
using Oblatix.ManicTime.Server.Data;
using Oblatix.ManicTime.Server.Email;
using Oblatix.ManicTime.Server.Resources.Rules;
using Oblatix.ManicTime.Server.Rules;
using Oblatix.ManicTime.Server.Users.Exceptions;
using Oblatix.ManicTime.Server.Users.UserSources;
using Oblatix.ManicTime.Server.WorkTime;
using Oblatix.ManicTime.Server.WorkTime.CustomWorkTimeSettings;
using Oblatix.ManicTime.Server.WorkTime.HoursPerDateRange;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Timelines;
using Oblatix.ManicTime.Shared.Users;
using Microsoft.Extensions.Logging;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.Versioning;
using System.Transactions;

namespace Oblatix.ManicTime.Server.Users;

public partial class UserService : IUserService
{
    /// <summary>
    /// Lifetime scope used to resolve cleanup dependencies inside each cleanup method instead of
    /// injecting them.
    /// </summary>
    private readonly ILifetimeScope serviceScope;

    /// <summary>
    /// Timeout for the cleanup TransactionScope, read from TransactionManager.DefaultTimeout once,
    /// when the service is constructed.
    /// </summary>
    private readonly TimeSpan transactionDuration = TransactionManager.DefaultTimeout;

    public IUserSource CreateUserSource(string username, string? displayName = null, string? password = null, string? token = null, string? cookieSecret = null, string? lockSecret = null, string? passwordResetSecret = null)
    {
        // Every secret is optional and is passed to ManicTimeUser as given.
        return new ManicTimeUser(username, displayName, password, token, cookieSecret, lockSecret, passwordResetSecret);
    }

    public async Task<ServerUser> DeactivateAsync(ServerUser serverUser, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(serverUser);

        // Passing false marks the user inactive; the caller gets back the ServerUser returned by
        // the database.
        return await _userDatabase.SetActiveAsync(serverUser, false, cancellationToken);
    }

    public async Task<ServerUser> ResetPasswordAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(manicTimeUser);

        return await _userDatabase.ResetPasswordAsync(manicTimeUser);
    }

    public async Task<ServerUser> ResetPasswordHardAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(manicTimeUser);

        return await _userDatabase.ResetPasswordHardAsync(manicTimeUser);
    }

    /// <summary>
    /// Windows-only because PrincipalContext and UserPrincipal come from
    /// System.DirectoryServices.AccountManagement.
    /// </summary>
    [SupportedOSPlatform("windows")]
    private async Task UpdateNameFromActiveDirectoryAsync(ServerUser user, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(user);

        if (user.Username.Contains(@"\") == false)
        {
            _logger.LogTrace("User {username} is not part of domain.", user.Username);
            return;
        }

        var usernameParts = user.Username.Split('\\');
        var domain = usernameParts[0];
        var username = usernameParts[1];

        // The outer catch covers failure to create the domain context and the inner one covers
        // lookup and update failures, so each log says which stage failed and nothing reaches the
        // caller.
        try
        {
            using var context = new PrincipalContext(ContextType.Domain, domain);
            try
            {
                using var principal = UserPrincipal.FindByIdentity(context, username);

                if (principal != null)
                {
                    var name = principal.DisplayName;
                    // An empty directory name never overwrites the stored one, and an unchanged
                    // name skips the database write.
                    if (string.IsNullOrEmpty(name) == false && user.DisplayName != name)
                    {
                        // The with expression makes a new record for the local variable only; the
                        // caller's ServerUser is not changed.
                        user = user with
                        {
                            DisplayName = name
                        };

                        await _userDatabase.UpdateDisplayNameAsync(user.Id, name, cancellationToken);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error in getting username {username} from domain {domain}", username, domain);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in getting domain {domain}", domain);
        }
    }

    private async Task RemoveAllUserReferencesAsync(int userId, CancellationToken cancellationToken)
    {
        // Required joins an ambient transaction or starts one; async flow is enabled so the
        // transaction stays current across the awaits below.
        using var tran = new TransactionScope(TransactionScopeOption.Required, scopeTimeout: transactionDuration, asyncFlowOption: TransactionScopeAsyncFlowOption.Enabled);

        await RemoveAllExpiredPasswordResetsAsync(cancellationToken);
        await DeleteUserTimelinesAsync(userId, cancellationToken);
        await DeleteCustomWorkTimeSettingsAsync(userId, cancellationToken);

        // Reached only if no step throws; an exception from the first step skips Complete, and
        // disposing the scope then rolls back.
        tran.Complete();
    }

    private async Task DeleteCustomWorkTimeSettingsAsync(int userId, CancellationToken cancellationToken)
    {
        var settingsRepository = serviceScope.Resolve<ICustomWorkTimeSettingsRepository>();

        try
        {
            await settingsRepository.DeleteAllAsync(userId, cancellationToken);
        }
        catch (Exception e)
        {
            // The error is logged and not rethrown, so it cannot stop the enclosing transaction
            // from completing.
            _logger.LogError(e, "Error in deleting custom work time settings");
        }
    }

    private async Task DeleteUserTimelinesAsync(int userId, CancellationToken cancellationToken)
    {
        var timelineService = serviceScope.Resolve<ITimelineService>();

        try
        {
            await timelineService.DeleteAllInBackgroundAsync(userId, cancellationToken);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in deleting user timelines");
        }
    }

    public async Task ChangeUserEmailAsync(int userId, string email, CancellationToken cancellationToken)
    {
        // No argument checks are done here; the email is passed to the database unchanged.
        await _userDatabase.ChangeUserEmailAsync(userId, email, cancellationToken);
    }
}
