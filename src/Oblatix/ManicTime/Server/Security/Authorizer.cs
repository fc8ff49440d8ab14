using Microsoft.AspNetCore.Http;

namespace Oblatix.ManicTime.Server.Security;

/// <summary>
/// The signed-in user holds an operation when it carries an operation claim with the operation's name.
/// </summary>
public class Authorizer : IAuthorizer
{
    public const string OperationClaimType = "Operation";

    private readonly IHttpContextAccessor _httpContextAccessor;

    public Authorizer(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public Task<bool> IsAuthorizedAsync(Operation operation, CancellationToken cancellationToken) =>
        Task.FromResult(_httpContextAccessor.HttpContext?.User.HasClaim(OperationClaimType, operation.ToString()) == true);

    public async Task AssertAuthorizationAsync(Operation operation, CancellationToken cancellationToken)
    {
        if (!await IsAuthorizedAsync(operation, cancellationToken).ConfigureAwait(false))
            throw new UnauthorizedAccessException($"Operation {operation} is not allowed.");
    }
}
