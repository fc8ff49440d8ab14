/*
 * Manages server user records: it creates users after trimming their fields and adjusting
 * domain-qualified names to the global domain-user format, deletes them, and, on Windows only,
 * pulls display names and emails from Active Directory and renames active users whose directory
 * full name collides with other users. Every write goes through the user database upsert, which
 * returns the stored user. Creation also informs screenshot diagnostics. Failed creations and
 * completed renames raise admin notifications.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Server.LeaveOfAbsence;
using Oblatix.ManicTime.Server.Notifications;
using Oblatix.ManicTime.Server.Resources.V3;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Server.Security.ServerRoles;
using Oblatix.ManicTime.Server.Screenshots;
using Oblatix.ManicTime.Shared.AppErrorManagement;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.AsyncHelpers;
using Oblatix.ManicTime.Shared.Multitenancy;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Ticket;
using Oblatix.ManicTime.Shared.Timelines;
using Oblatix.ManicTime.Shared.Users;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService : IUserService
    {
        private readonly IUserDatabase _userDatabase;

        private readonly ServerRoleDatabase _serverRoleDatabase;

        private readonly TeamDatabase _teamDatabase;

        private readonly LeaveService _leaveService;

        private readonly LeaveTypeDatabase _leaveTypeDatabase;

        private readonly IWindowsUserFinder _windowsUserFinder;

        private readonly ITimelineService _timelineService;

        private readonly PasswordHasher _passwordHasher;

        private readonly ScreenshotsDiagnosticsService _screenshotsDiagnosticsService;

        private readonly GlobalAppSettings _globalAppSettings;

        private readonly ILogger<UserService> _logger;

        private readonly TokenGenerator _tokenGenerator;

        private readonly TenantScopeFactory _tenantScopeFactory;

        private readonly IMultitenancySettings _multitenancySettings;

        private readonly NotificationService _notificationService;

        private readonly LicenseResolver _licenseReader;

        public bool CanEditUsers => true;

        // This lock is specific to getting or creating single user.
        // It's used to prevent overlap of validation checks used when creating a new user across windows and cookie authentication.
        private readonly AsyncLockWithKey _getOrCreateUserLock = new(true);

        /// <summary>
        /// Keeps the injected services in fields, except the license resolver, which is taken from
        /// the service provider; GetRequiredService throws InvalidOperationException if it is not
        /// registered.
        /// </summary>
        public UserService(
            IUserDatabase userDatabase,
            ServerRoleDatabase serverRoleDatabase,
            TeamDatabase teamDatabase,
            LeaveService leaveService,
            LeaveTypeDatabase leaveTypeDatabase,
            IWindowsUserFinder windowsUserFinder,
            ITimelineService timelineService,
            PasswordHasher passwordHasher,
            ScreenshotsDiagnosticsService screenshotsDiagnosticsService,
            GlobalAppSettings globalAppSettings,
            ILogger<UserService> logger,
            TokenGenerator tokenGenerator,
            TenantScopeFactory tenantScopeFactory,
            IMultitenancySettings multitenancySettings,
            NotificationService notificationService,
            IServiceProvider serviceProvider,
            Autofac.ILifetimeScope serviceScope
            )
        {
            _userDatabase = userDatabase;
            _serverRoleDatabase = serverRoleDatabase;
            _teamDatabase = teamDatabase;
            _leaveService = leaveService;
            _leaveTypeDatabase = leaveTypeDatabase;
            _windowsUserFinder = windowsUserFinder;
            _timelineService = timelineService;
            _passwordHasher = passwordHasher;
            _screenshotsDiagnosticsService = screenshotsDiagnosticsService;
            _globalAppSettings = globalAppSettings;
            _logger = logger;
            _tokenGenerator = tokenGenerator;
            _tenantScopeFactory = tenantScopeFactory;
            _multitenancySettings = multitenancySettings;
            _notificationService = notificationService;
            _licenseReader = serviceProvider.GetRequiredService<LicenseResolver>();
            this.serviceScope = serviceScope;
        }

        /// <summary>
        /// Passes the delete straight to the user database, with no checks of its own.
        /// </summary>
        public async Task DeleteAsync(int userId, CancellationToken cancellationToken)
        {
            await _userDatabase.DeleteAsync(userId, cancellationToken);
        }

        [SupportedOSPlatform("windows")]
        public async Task UpdateNamesFromActiveDirectoryAsync(IEnumerable<ServerUser> users, CancellationToken cancellationToken)
        {
            // Users without an AD name are skipped. For each remaining user with a directory
            // entry, the stored name and email are replaced by the directory's values, and a
            // missing directory email becomes an empty string.
            if (users is null) throw new ArgumentNullException(nameof(users));

            if (!OperatingSystem.IsWindows())
                throw new InvalidOperationException("Solving users duplication needs to be executed on Windows.");

            var usersWithAdNames = users.Where(u => u.AdName != null)
                .ToList();

            foreach (var user in usersWithAdNames)
            {
                var adUser = _windowsUserFinder.GetByLogin(user.AdName!);

                if (adUser == null)
                {
                    _logger.LogWarning("User \"{userName}\" not found in the active directory.", user.Name);
                    continue;
                }

                // Both sides are trimmed, so " John Doe" against "John Doe" counts as equal and
                // causes no write.
                if (user.Name!.Trim() == adUser.FullName.Trim()) continue;

                await _userDatabase.UpsertAndSetIdAsync(new ServerUser(user)
                {
                    Name = adUser.FullName,
                    Email = adUser.Email ?? string.Empty
                }, cancellationToken);
            }
        }

        [SupportedOSPlatform("windows")]
        public async Task RenameDuplicateUsernamesAsync(CancellationToken cancellationToken)
        {
            if (!OperatingSystem.IsWindows())
                throw new InvalidOperationException("Solving users duplication needs to be executed on Windows.");

            // Matches a qualified login of the form domain, then one backslash or slash, then
            // login, both made of letters, digits, spaces, hyphens, dots or underscores; for
            // "CORP\jdoe", group 1 is "CORP" and group 2 is "jdoe".
            const string loginPattern = @"^([a-zA-Z0-9 \-\._]+)[\\/]{1}([a-zA-Z0-9 \-\._]+)$";

            // Only active users are read; this list is a snapshot, so renames written in the loop
            // below are not seen by later duplicate checks.
            var users = await _userDatabase.ReadManyAsync(x => x.IsActive, q => q, cancellationToken);
            var wasDuplicateFound = false;
            // Collects each renamed user's previous name, one per line, for the admin
            // notification.
            var renamed = string.Empty;

            foreach (var user in users.Where(x => x.AdName != null))
            {
                //returns login name in format {domain}\{login}
                var adUser = _windowsUserFinder.GetByLogin(user.AdName!);

                if (adUser is null)
                {
                    _logger.LogWarning("User with login {login} not found in the active directory.", user.Name);
                    continue;
                }

                if (user.Name!.Trim() == adUser.FullName.Trim()) continue;

                // Finds users whose stored name already equals the directory full name exactly.
                // The current user is never among them, because its trimmed name differs from the
                // full name.
                var duplicates = users.Where(u => u.IsActive && u.Name == adUser.FullName).ToArrayFast();

                // A collision needs at least two other users already carrying the full name.
                if (duplicates.Length <= 1) continue;

                // Solving user duplication
                // In the case we have to users with the same name, the one with non alphanumeric value in name will be renamed.
                        var alphaNumerical = duplicates.FirstOrDefault(d =>
                        d.AdName is not null && Regex.IsMatch(d.AdName, loginPattern)
                        && user.AdName is not null && Regex.IsMatch(user.AdName, loginPattern)
                        && Regex.Match(d.AdName, loginPattern).Groups[1].Value ==
                        Regex.Match(user.AdName, loginPattern).Groups[1].Value);

                // The user is renamed only if one of those duplicates and the user have qualified
                // AD names with the same domain. For example, user "jdoe" with AD name "CORP\jdoe"
                // and full name "John Doe" becomes "John Doe jdoe".
                if (alphaNumerical is not null)
                {
                    wasDuplicateFound = true;
                    await _userDatabase.UpsertAndSetIdAsync(new ServerUser(user) { Name = $"{adUser.FullName} {user.Name}" }, cancellationToken);
                    renamed += $"{user.Name}\n";
                }
            }

            // The notification is sent only if something was renamed, and it uses
            // CancellationToken.None, so the caller's cancellation cannot stop it.
            if (wasDuplicateFound)
                await _notificationService.CreateAdminNotificationAsync("Users have been successfully renamed", $"Renamed users: \n {renamed}", CancellationToken.None);
        }

        public async Task<ServerUser> CreateUserAsync(IUserSource user, CancellationToken cancellationToken)
        {
            try
            {
                // A null Name or Login makes Trim throw; the general catch below turns that into
                // an admin notification and a FailedCreatingUser exception.
                var trimmedActiveDirectoryName = user.AdName?.Trim();
                var trimmedName = user.Name.Trim();
                var trimmedEmail = user.Email?.Trim();
                var trimmedLogin = user.Login.Trim();

                // With any format other than Allowed, the AD name is split into domain and login
                // so that bare values can be rewritten to the qualified form.
                if (_globalAppSettings.DomainUserFormat != DomainUserFormat.Allowed)
                {
                    var (domain, login) = DomainHelpers.GetDomainAndLoginFromWindowsIdentifier(trimmedActiveDirectoryName!);
                    // Under Hidden or MigrateToHidden, a name equal to the bare login gets the
                    // domain prefix: name "jdoe" with AD name "CORP\jdoe" becomes "CORP\jdoe".
                    if (trimmedName == login && (_globalAppSettings.DomainUserFormat == DomainUserFormat.Hidden || _globalAppSettings.DomainUserFormat == DomainUserFormat.MigrateToHidden))
                        trimmedName = $"{domain}\\{trimmedName}";
                    if (trimmedLogin == login && (_globalAppSettings.DomainUserFormat == DomainUserFormat.Hidden || _globalAppSettings.DomainUserFormat == DomainUserFormat.MigrateToHidden))
                        trimmedLogin = login;
                    // An AD name equal to the login part returned by the helper is rewritten as
                    // domain\login.
                    if (trimmedActiveDirectoryName == login)
                        trimmedActiveDirectoryName = $"{domain}\\{login}";
                }

                // The checks run after the rewrites, so they see the final values; blank or
                // whitespace-only values fail, and the general catch wraps that failure.
                Guard.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(trimmedLogin), "Login is required.");
                Guard.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(trimmedName), "Name is required.");

                // Diagnostics are told about the user only after the upsert has stored it and
                // assigned its id.
                var serverUser = await _userDatabase.UpsertAndSetIdAsync(new ServerUser(user) { Login = trimmedLogin, AdName = trimmedActiveDirectoryName, Name = trimmedName, Email = trimmedEmail }, cancellationToken);
                await _screenshotsDiagnosticsService.UserCreatedAsync(serverUser, cancellationToken);

                return serverUser;
            }
            catch (DbException ex)
            {
                // A unique-constraint error code is reported as a non-unique login or ID card
                // number; any other database error keeps its message. Exceptions thrown here skip
                // the general catch, so no admin notification is sent for database errors.
                var isConstraintViolation = ex.ErrorCode == (int)DatabaseNativeErrorCode.UniqueConstraintViolation;
                if (isConstraintViolation)
                    throw new CommonException(CommonExceptionCode.UserIdCardNumberOrLoginNotUnique);

                throw new CommonException(CommonExceptionCode.FailedCreatingUser, ex.Message, null, ex, false, default);
            }
            catch (Exception ex)
            {
                // Uses CancellationToken.None so the admin hears of the failure even if the
                // request has been cancelled.
                await _notificationService.CreateAdminNotificationAsync("New user error", $"Error: \n {ex.Message}", CancellationToken.None);
                throw new CommonException(CommonExceptionCode.FailedCreatingUser, ex);
            }
        }
    }
}
