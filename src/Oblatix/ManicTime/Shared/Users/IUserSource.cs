namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// Where a user comes from: a sign-in of the server's own accounts or of the directory.
/// </summary>
public interface IUserSource
{
    string UserType { get; }

    string UserKey { get; }

    string Username { get; }

    string Login { get; }

    string? AdName { get; }

    string Name { get; }

    string? Email { get; }

    Task<UserDetails> GetUserDetailsAsync(TimeSpan timeout, CancellationToken cancellationToken);
}
