// Stand-in for the server's Windows sign-in, which this host lacks: every request is signed in as the
// configured user (SignIn:User), holding one operation claim per name in SignIn:Operations
// (comma-separated).

using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Oblatix.ManicTime.Server.Security;

public class SignInStandIn : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "SignInStandIn";

    private readonly IConfiguration _configuration;

    public SignInStandIn(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
        : base(options, logger, encoder)
    {
        _configuration = configuration;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var claims = (_configuration["SignIn:Operations"] ?? "")
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(name => new Claim(Authorizer.OperationClaimType, name))
            .Append(new Claim(ClaimTypes.Name, _configuration["SignIn:User"] ?? ""));
        var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
    }
}
