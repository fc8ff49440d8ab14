/*
 * Holds one stored user's identity, status and secrets. A user is built from an IUserSource or
 * through CreateNew with Id 0, and it is changed only through with-copies.
 */
namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// A stored user. Each method returns a changed copy.
/// </summary>
public record ServerUser
{
    /// <summary>
    /// The id of a user that is not stored yet.
    /// </summary>
    public const int UnknownUserId = 0;

    /// <summary>
    /// Used by object initializers such as CreateNew; until they run, UserType, UserKey, Login and
    /// Name stay null.
    /// </summary>
    public ServerUser()
    {
    }

    /// <summary>
    /// Copies only the identity members of the source; Id stays UnknownUserId, and a
    /// ManicTimeUser's password, token and secrets are not carried over.
    /// </summary>
    public ServerUser(IUserSource userSource)
    {
        UserType = userSource.UserType;
        UserKey = userSource.UserKey;
        Login = userSource.Login;
        Name = userSource.Name;
        AdName = userSource.AdName;
        Email = userSource.Email;
    }

    /// <summary>
    /// The with expressions below run through this constructor, so a property left out here is lost
    /// on every copy.
    /// </summary>
    public ServerUser(ServerUser original)
    {
        Id = original.Id;
        UserType = original.UserType;
        UserKey = original.UserKey;
        Login = original.Login;
        Name = original.Name;
        AdName = original.AdName;
        Email = original.Email;
        IsActive = original.IsActive;
        Deleted = original.Deleted;
        LockSecret = original.LockSecret;
        PasswordResetSecret = original.PasswordResetSecret;
        PasswordResetDate = original.PasswordResetDate;
        Password = original.Password;
        Token = original.Token;
        CookieSecret = original.CookieSecret;
        MailError = original.MailError;
    }

    /// <summary>
    /// Stays UnknownUserId until the user is stored.
    /// </summary>
    public int Id { get; init; }

    public int UserId => Id;

    public string UserType { get; init; }

    public string UserKey { get; init; }

    public string Login { get; init; }

    public string Username => Login;

    public string Name { get; init; }

    /// <summary>
    /// Reads and writes Name, so if an initializer sets both Name and DisplayName, the one written
    /// last wins.
    /// </summary>
    public string DisplayName
    {
        get => Name;
        init => Name = value;
    }

    public string? AdName { get; init; }

    public string? Email { get; init; }

    /// <summary>
    /// False once the user is archived.
    /// </summary>
    public bool IsActive { get; init; } = true;

    public bool Deleted { get; init; }

    /// <summary>
    /// Lock sets this and Unlock clears it.
    /// </summary>
    public string? LockSecret { get; init; }

    /// <summary>
    /// ForgetPassword sets this together with PasswordResetDate, and RemoveResetPassword clears
    /// both.
    /// </summary>
    public string? PasswordResetSecret { get; init; }

    public DateTime? PasswordResetDate { get; init; }

    public string? Password { get; init; }

    public string? Token { get; init; }

    public string? CookieSecret { get; init; }

    public string? MailError { get; init; }

    /// <summary>
    /// Gives Id 0 and IsActive true, so saving the user inserts it as a new, active one.
    /// </summary>
    public static ServerUser CreateNew(string userType, string userKey, string username, string name) =>
        new() { UserType = userType, UserKey = userKey, Login = username, Name = name };

    /// <summary>
    /// Changes only IsActive; Deleted and the secrets are kept.
    /// </summary>
    public ServerUser Archive() => this with { IsActive = false };

    /// <summary>
    /// Changes login, name and key together but keeps UserType and Id.
    /// </summary>
    public ServerUser Update(string username, string name, string userKey) =>
        this with { Login = username, Name = name, UserKey = userKey };

    /// <summary>
    /// Stores the given hash as it is; no hashing happens here.
    /// </summary>
    public ServerUser Lock(string lockSecretHash) => this with { LockSecret = lockSecretHash };

    /// <summary>
    /// Replaces all three credentials and clears the lock in a single copy.
    /// </summary>
    public ServerUser Unlock(string password, string token, string cookieSecret) =>
        this with { Password = password, Token = token, CookieSecret = cookieSecret, LockSecret = null };

    /// <summary>
    /// The caller passes a hash, which ResetPasswordAsync later matches against the hash of the
    /// given secret.
    /// </summary>
    public ServerUser ForgetPassword(string resetSecretHash, DateTime date) =>
        this with { PasswordResetSecret = resetSecretHash, PasswordResetDate = date };

    public ServerUser RemoveResetPassword() => this with { PasswordResetSecret = null, PasswordResetDate = null };

    public ServerUser SetMailError(string? mailError) => this with { MailError = mailError };
}
