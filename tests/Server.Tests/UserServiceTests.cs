/*
 * Drives UserService, resolved from a ServerFactory host, through creation, license limits,
 * allowed operations, locking, password resets and deletion. The users and settings files are its
 * only storage. Any settings are written before the service is first resolved, so its host starts
 * with them. Windows users are created on demand through GetOrCreateUserAsync, while ManicTime
 * users come only from CreateUserAsync. A restart is simulated by copying the users file into a
 * second factory.
 */
using Microsoft.Extensions.DependencyInjection;
using Oblatix.ManicTime.Server.Users;
using Oblatix.ManicTime.Server.Users.UserSources;
using Oblatix.ManicTime.Shared.AppErrorManagement;
using Oblatix.ManicTime.Shared.Users;

namespace Server.Tests;

public class UserServiceTests
{
    /// <summary>
    /// Evaluation-mode licensing, which the tests expect to allow five active users, against one
    /// when there are no settings.
    /// </summary>
    private const string TrialSettings = """{"ClientSettings":{"Global":"{\"Licensing\":{\"License\":\"Evaluation Mode\"}}"}}""";

    private static readonly CancellationToken None = CancellationToken.None;

    private static UserService Users(ServerFactory server, string? settings = null)
    {
        // The file must be written before GetRequiredService, because that call first builds the
        // host.
        if (settings != null)
            File.WriteAllText(server.SettingsFile, settings);
        return server.Services.GetRequiredService<UserService>();
    }

    /// <summary>
    /// Builds a Windows user whose key, domain login and display name are all derived from the
    /// login.
    /// </summary>
    private static WindowsUser Windows(string login) => new("S-1-" + login, @"CORP\" + login, login + " Lee", null);

    [Fact]
    public async Task CreateUser_StoresIt_AndRefusesARepeatedOrBlankLogin()
    {
        using var server = new ServerFactory();
        var users = Users(server);

        var ann = await users.CreateUserAsync(users.CreateUserSource("ann", "Ann Lee"), None);
        var repeated = await Assert.ThrowsAsync<CommonException>(() => users.CreateUserAsync(users.CreateUserSource("ann"), None));
        // For uniqueness, logins are compared after trimming, yet the lookup with " ann " below
        // finds nothing, so lookups do not trim.
        var spaced = await Assert.ThrowsAsync<CommonException>(() => users.CreateUserAsync(users.CreateUserSource(" ann ", "Another Ann"), None));
        // A blank login fails creation with FailedCreatingUser rather than with a uniqueness
        // error.
        var blank = await Assert.ThrowsAsync<CommonException>(() => users.CreateUserAsync(users.CreateUserSource(" "), None));

        Assert.Equal("Ann Lee", (await users.GetAsync(users.CreateUserSource("ann"), None))!.Name);
        Assert.NotEqual(ServerUser.UnknownUserId, ann.Id);
        Assert.Equal(CommonExceptionCode.UserIdCardNumberOrLoginNotUnique, repeated.Code);
        Assert.Equal(CommonExceptionCode.UserIdCardNumberOrLoginNotUnique, spaced.Code);
        Assert.Null(await users.GetAsync(users.CreateUserSource(" ann "), None));
        Assert.Equal(CommonExceptionCode.FailedCreatingUser, blank.Code);
    }

    [Theory]
    [InlineData(null, 1)]
    [InlineData(TrialSettings, 5)]
    public async Task GetOrCreateUser_CreatesOnce_AndArchivesPastTheLicenceLimit(string? settings, int limit)
    {
        using var server = new ServerFactory();
        var users = Users(server, settings);

        var created = new List<GetOrCreateUserResult>();
        // Creates limit + 1 users. With no settings that is two, the first active and the second
        // archived. With the trial it is six, and the sixth is archived.
        for (var i = 0; i <= limit; i++)
            created.Add(await users.GetOrCreateUserAsync(Windows("u" + i), None));
        var again = await users.GetOrCreateUserAsync(Windows("u0"), None);

        Assert.All(created, result => Assert.True(result.Created));
        Assert.Equal(Enumerable.Repeat(true, limit).Append(false), created.Select(result => result.ServerUser.IsActive));
        Assert.False(again.Created);
        Assert.Equal(created[0].ServerUser, again.ServerUser);
        Assert.Null(await users.GetAsync(Windows("stranger"), None));
        // GetOrCreateUserAsync never creates a ManicTime user, so an unknown one throws.
        await Assert.ThrowsAsync<UserNotFoundException>(() => users.GetOrCreateUserAsync(users.CreateUserSource("ann"), None));
    }

    [Theory]
    [InlineData(null, true)]
    [InlineData("""{"Settings":{"AuthenticationType":"Windows"}}""", false)]
    public async Task GetAllowedOperations_FollowTheRules(string? settings, bool ownAccountsReset)
    {
        using var server = new ServerFactory();
        var users = Users(server, settings);
        var current = new ServerUser { Id = 1, UserType = "ManicTime", UserKey = "me" };
        var other = new ServerUser { Id = 2, UserType = "Windows", UserKey = "S-2" };
        var archived = new ServerUser { Id = 3, UserType = "Windows", UserKey = "S-3", IsActive = false };

        // The current user gets ResetPassword on their own account only when authentication is not
        // Windows. Other users get Delete and Archive while active, and Delete and Unarchive once
        // archived.
        var operations = await users.GetAllowedOperationsAsync(new[] { current, other, archived }, current.Id, None);

        Assert.Equal(ownAccountsReset ? new[] { ServerUserOperation.ResetPassword } : new ServerUserOperation[0], operations[1]);
        Assert.Equal(new[] { ServerUserOperation.Delete, ServerUserOperation.Archive }, operations[2]);
        Assert.Equal(new[] { ServerUserOperation.Delete, ServerUserOperation.Unarchive }, operations[3]);

        // Under the default limit of one, this active user fills the license, so the archived user
        // may no longer be unarchived.
        await users.GetOrCreateUserAsync(Windows("u0"), None);
        Assert.Equal(new[] { ServerUserOperation.Delete }, await users.GetAllowedOperationsAsync(archived, current.Id));
    }

    [Fact]
    public async Task LockThenUnlock_WithTheChecksumOfTheStoredSecret_SetsThePassword()
    {
        using var server = new ServerFactory();
        var users = Users(server);
        await users.CreateUserAsync(users.CreateUserSource("ann"), None);

        // Locking gives the user a LockSecret. Unlocking needs the application checksum of that
        // secret, and a wrong value returns null.
        var locked = await users.LockUserAsync(users.CreateUserSource("ann", lockSecret: "invite"), None);
        var token = SecretHasher.CalculateApplicationChecksum("token");
        var cookie = SecretHasher.CalculateApplicationChecksum("cookie");
        var wrong = await users.UnlockUserAsync(users.CreateUserSource("ann", null, "pw", token, cookie, "wrong"), None);
        // Token and cookie are passed in as checksums, and the test expects the plain values
        // "token" and "cookie" on the unlocked user. The password, by contrast, is stored in a
        // form other than "pw".
        var unlocked = await users.UnlockUserAsync(users.CreateUserSource("ann", null, "pw", token, cookie, SecretHasher.CalculateApplicationChecksum(locked.LockSecret!)), None);

        Assert.Null(wrong);
        Assert.Null(unlocked!.LockSecret);
        Assert.NotNull(unlocked.Password);
        Assert.NotEqual("pw", unlocked.Password);
        Assert.Equal(("token", "cookie"), (unlocked.Token, unlocked.CookieSecret));
    }

    [Fact]
    public async Task ForgetPassword_StoresAResetThatResetHonours_ButNotForALockedAccount()
    {
        using var server = new ServerFactory();
        var users = Users(server);
        await users.CreateUserAsync(users.CreateUserSource("ann"), None);
        await users.CreateUserAsync(users.CreateUserSource("bob"), None);
        await users.LockUserAsync(users.CreateUserSource("bob", lockSecret: "invite"), None);
        // Builds a forgotten-password request carrying the reset secret "reset" and the current
        // time as its reset date.
        ManicTimeUser Forgot(string name) => new(name, null, null, null, null, null, "reset") { PasswordResetDate = DateTime.Now };

        var forgotten = await users.ForgetPasswordAsync(Forgot("ann"), None);
        // Bob is locked, so his forgotten-password request returns null.
        var lockedForgotten = await users.ForgetPasswordAsync(Forgot("bob"), None);
        var wrongSecret = await users.ResetPasswordAsync(new ManicTimeUser("ann", null, "pw", null, null, null, "other"), None);
        var reset = await users.ResetPasswordAsync(new ManicTimeUser("ann", null, "pw", null, null, null, "reset"), None);
        // A hard reset sets bob's password despite the lock and without any reset secret.
        var hardReset = await users.ResetPasswordHardAsync(new ManicTimeUser("bob", null, "pw2", null, null, null, null), None);

        // The stored secret is SecretHasher.Hash of the plain secret, not the plain secret itself.
        Assert.Equal(SecretHasher.Hash("reset"), forgotten!.PasswordResetSecret);
        Assert.Null(lockedForgotten);
        Assert.Null(wrongSecret);
        Assert.Null(reset!.PasswordResetSecret);
        Assert.NotNull(reset.Password);
        Assert.NotNull(hardReset!.Password);
    }

    [Fact]
    public async Task RemovingExpiredResets_RemovesOnlyResetsOlderThanADay_AlsoWhenCleaningUpDeletedUsers()
    {
        using var server = new ServerFactory();
        var users = Users(server);
        // Ages are in hours. 25 and 26 are past the one-day limit, while 23 is within it.
        foreach (var (name, age) in new[] { ("old", 25), ("new", 23), ("later", 26) })
        {
            await users.CreateUserAsync(users.CreateUserSource(name), None);
            await users.ForgetPasswordAsync(new ManicTimeUser(name, null, null, null, null, null, "reset") { PasswordResetDate = DateTime.Now.AddHours(-age) }, None);
        }

        await users.RemoveAllExpiredPasswordResetsAsync(None);
        var afterExpiry = (await users.GetAsync(users.CreateUserSource("new"), None))!;
        var removed = (await users.GetAsync(users.CreateUserSource("old"), None))!;
        // Old is given a two-day-old reset again and later is deleted. The cleanup of deleted
        // users' references must therefore also clear old's expired reset.
        await users.ForgetPasswordAsync(new ManicTimeUser("old", null, null, null, null, null, "reset") { PasswordResetDate = DateTime.Now.AddDays(-2) }, None);
        await users.DeleteAsync((await users.GetAsync(users.CreateUserSource("later"), None))!.Id, None);
        await users.RemoveAllDeletedUserReferencesAsync(None);

        Assert.NotNull(afterExpiry.PasswordResetSecret);
        Assert.Null(removed.PasswordResetSecret);
        Assert.Null((await users.GetAsync(users.CreateUserSource("old"), None))!.PasswordResetSecret);
    }

    [Fact]
    public async Task DeactivateDeleteEmailAndMailError_AreStored_AndKeptAcrossARestart()
    {
        using var server = new ServerFactory();
        var users = Users(server);
        var ann = await users.CreateUserAsync(users.CreateUserSource("ann"), None);
        var bob = await users.CreateUserAsync(users.CreateUserSource("bob"), None);
        await users.LockUserAsync(users.CreateUserSource("ann", lockSecret: "invite"), None);

        // Deactivating a locked user still returns the same user.
        var deactivated = await users.DeactivateAsync(ann, None);
        await users.ChangeUserEmailAsync(ann.Id, "ann@example.com", None);
        await users.SetMailErrorAsync(ann.Id, "mailbox full", None);
        await users.DeleteAsync(bob.Id, None);

        using var restarted = new ServerFactory();
        // Only the users file is copied, so the second host sees the changes purely through
        // storage.
        File.Copy(server.UsersFile, restarted.UsersFile);
        var stored = await Users(restarted).GetAsync(users.CreateUserSource("ann"), None);
        Assert.Equal(ann.Id, deactivated.Id);
        Assert.Equal((false, "ann@example.com", "mailbox full"), (stored!.IsActive, stored.Email, stored.MailError));
        // The deleted user is gone from storage, not merely marked.
        Assert.Null(await Users(restarted).GetAsync(users.CreateUserSource("bob"), None));
    }

    [Fact]
    public async Task NamesFromActiveDirectory_AreWindowsOnly()
    {
        using var server = new ServerFactory();
        var users = Users(server);

#pragma warning disable CA1416 // the refusal off Windows is what is tested
        // The test expects both calls to throw InvalidOperationException, which holds where the
        // platform is not Windows.
        await Assert.ThrowsAsync<InvalidOperationException>(() => users.UpdateNamesFromActiveDirectoryAsync(new ServerUser[0], None));
        await Assert.ThrowsAsync<InvalidOperationException>(() => users.RenameDuplicateUsernamesAsync(None));
#pragma warning restore CA1416
    }
}
