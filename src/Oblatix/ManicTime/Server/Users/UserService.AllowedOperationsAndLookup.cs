/*
 * Answers user questions from the user database and app settings: which operations each listed
 * user is allowed relative to the current user, which stored user matches a source's type and key,
 * and how a password reset request is recorded. Lookups by type and key expect at most one match.
 */
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users;

public partial class UserService : IUserService
{
	public async Task<Dictionary<int, IReadOnlySet<ServerUserOperation>>> GetAllowedOperationsAsync(IEnumerable<ServerUser> users, int currentUserId, CancellationToken cancellationToken)
	{
		// The settings snapshot and license check are read once and shared by every user's result.
		var authenticationType = _globalAppSettings.GetSnapshot().AuthenticationType();
		var isUserCountBelowLicenseLimit = await IsUserCountBelowLicenseLimitAsync(cancellationToken).ConfigureAwait(false);
		var usersOperationsBuilder = new UsersAllowedOperationsBuilder(new UserAllowedOperationsBuilder(authenticationType, currentUserId, isUserCountBelowLicenseLimit));
		// ToDictionary throws if two users share a UserId.
		return users.ToDictionary(a => a.UserId, usersOperationsBuilder.Get);
	}

	public async Task<ServerUser?> GetAsync(IUserSource? userSource, CancellationToken cancellationToken)
	{
		using var _ = Profiler.Task(nameof(UserService) + '.' + nameof(GetAsync));
		// SingleOrDefault yields null when nothing matches and throws on more than one match.
		return (await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(userSource.UserType, userSource.UserKey), cancellationToken).ConfigureAwait(false)).SingleOrDefault();
	}

	public async Task<ServerUser?> ForgetPasswordAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken)
	{
		using var _ = Profiler.Task(nameof(UserService) + "." + nameof(ForgetPasswordAsync));
		if (string.IsNullOrEmpty(manicTimeUser.PasswordResetSecret) || manicTimeUser.PasswordResetDate is null) throw new ArgumentException("ForgetPassword arguments are missing.");
		var serverUser = (await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(manicTimeUser.UserType, manicTimeUser.UserKey), cancellationToken).ConfigureAwait(false)).SingleOrDefault();
		// A user with a non-empty LockSecret gets no reset, and null means nothing was saved.
		if (serverUser == null || !string.IsNullOrEmpty(serverUser.LockSecret)) return null;
		// Only the hash of the reset secret is passed on, not the secret itself.
		var changedUser = serverUser.ForgetPassword(SecretHasher.Hash(manicTimeUser.PasswordResetSecret), manicTimeUser.PasswordResetDate.Value);
		return await _userDatabase.SaveAsync(changedUser, cancellationToken).ConfigureAwait(false);
	}
}
