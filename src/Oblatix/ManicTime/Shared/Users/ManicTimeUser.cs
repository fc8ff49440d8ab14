/*
 * Represents one of the server's own accounts as an IUserSource. Type, key and login all derive
 * from the username, and the password, token and secrets are kept only here, not in the members of
 * the interface.
 */
namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// One of the server's own accounts, keyed by its username.
/// </summary>
public class ManicTimeUser : IUserSource
{
    /// <summary>
    /// A null displayName falls back to the username, so Name is never left unset.
    /// </summary>
    public ManicTimeUser(string username, string? displayName, string? password, string? token, string? cookieSecret, string? lockSecret, string? passwordResetSecret)
    {
        Username = username;
        Name = displayName ?? username;
        Password = password;
        Token = token;
        CookieSecret = cookieSecret;
        LockSecret = lockSecret;
        PasswordResetSecret = passwordResetSecret;
    }

    /// <summary>
    /// UserAllowedOperationsBuilder compares user types against this same literal to offer
    /// ResetPassword.
    /// </summary>
    public string UserType => "ManicTime";

    /// <summary>
    /// Key and login both follow the username, so renaming the account changes its key.
    /// </summary>
    public string UserKey => Username;

    public string Username { get; }

    public string Login => Username;

    public string? AdName => null;

    public string Name { get; }

    /// <summary>
    /// Set by an initializer only; the constructor leaves it null.
    /// </summary>
    public string? Email { get; init; }

    public string? Password { get; }

    public string? Token { get; }

    public string? CookieSecret { get; }

    public string? LockSecret { get; }

    public string? PasswordResetSecret { get; }

    public DateTime? PasswordResetDate { get; init; }

    /// <summary>
    /// Completes at once with Name, without waiting on the timeout.
    /// </summary>
    public Task<UserDetails> GetUserDetailsAsync(TimeSpan timeout, CancellationToken cancellationToken) =>
        Task.FromResult(new UserDetails(Name));
}
