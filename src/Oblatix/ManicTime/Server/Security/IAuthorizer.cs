namespace Oblatix.ManicTime.Server.Security;

public interface IAuthorizer
{
    Task<bool> IsAuthorizedAsync(Operation operation, CancellationToken cancellationToken);

    /// <summary>
    /// Throws when the signed-in user does not hold the operation.
    /// </summary>
    Task AssertAuthorizationAsync(Operation operation, CancellationToken cancellationToken);
}
