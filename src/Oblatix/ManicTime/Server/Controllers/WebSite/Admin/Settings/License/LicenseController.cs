/*
 * Serves the admin license settings API under ui-api/license. Get reports the stored license from
 * LicenseResolver, Check tests a name and key through LicenseDataProvider without storing them,
 * and Post stores a license or trial token through LicenseSaver. Every action needs an
 * authenticated caller through the Authorize attribute, and then asks IAuthorizer about
 * EditSettings. Get and Check answer null or LicenseCheckResult.Null when that check fails, rather
 * than throwing.
 */
using Oblatix.ManicTime.Server.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.License;

[Route("ui-api/license")]
public class LicenseController : Controller
{
    private readonly LicenseDataProvider _licenseDataProvider;
    private readonly LicenseResolver _licenseReader;
    private readonly LicenseSaver _licenseWriter;
    private readonly IAuthorizer _authorizer;

    /// <summary>
    /// The three license services come from the container instead of the constructor parameters;
    /// GetRequiredService throws if any of them is not registered.
    /// </summary>
    public LicenseController(IServiceProvider serviceProvider, IAuthorizer authorizer)
    {
        this._licenseDataProvider = serviceProvider.GetRequiredService<LicenseDataProvider>();
        this._licenseReader = serviceProvider.GetRequiredService<LicenseResolver>();
        this._licenseWriter = serviceProvider.GetRequiredService<LicenseSaver>();
        this._authorizer = authorizer;
    }

    [Authorize]
    [HttpGet]
    public async Task<LicenseViewModel?> Get(CancellationToken cancellationToken)
    {
        var isAuthorized = await this._authorizer.IsAuthorizedAsync(Operation.EditSettings, cancellationToken);
        if(!isAuthorized)
            return null;

        var licenseState = this._licenseReader.Resolve();
        if(licenseState == null)
            return null;

        // A default scope kind stands for no license key, so the trial answer carries only the
        // seat limit and leaves name, key and date null.
        if(licenseState.Scope.Kind == default)
            return new LicenseViewModel
            {
                LicenseType = "trial",
                Quantity = licenseState.Options.MaxCount
            };

        // SinceDate becomes a DateTime at midnight (TimeOnly.MinValue) of that day, or stays null
        // when it has no value.
        return new LicenseViewModel
        {
            LicenseType = "license",
            LicenseName = licenseState.Scope.Key,
            LicenseKey = licenseState.Scope.Value,
            FreeUpgradeExpirationDate = licenseState.Options.SinceDate?.ToDateTime(TimeOnly.MinValue),
            Quantity = licenseState.Options.MaxCount
        };
    }

    [Authorize]
    [HttpGet]
    [Route("check")]
    public async Task<LicenseCheckResult> Check(string licenseName, string licenseKey, CancellationToken cancellationToken)
    {
        var isAuthorized = await this._authorizer.IsAuthorizedAsync(Operation.EditSettings, cancellationToken);
        if(!isAuthorized)
            return LicenseCheckResult.Null;

        // Trimming stops pasted whitespace from failing the check; null name or key passes through
        // as null because of the ?. operator.
        var response = this._licenseDataProvider.CheckLicense(licenseName?.Trim(), licenseKey?.Trim());
        if(response == null)
            return LicenseCheckResult.InvalidLicenseKey;
        if(response.IsEnabled)
            return LicenseCheckResult.Expired;

        return new LicenseCheckResult(null, response.SinceDate?.ToDateTime(TimeOnly.MinValue), response.MaxCount);
    }

    [Authorize]
    [HttpPost]
    public async Task Post([FromBody] LicensePostViewModel viewModel, CancellationToken cancellationToken)
    {
        // A caller authorized for ModifyNotAllowed gets an empty response and nothing is saved.
        var isForbidden = await this._authorizer.IsAuthorizedAsync(Operation.ModifyNotAllowed, cancellationToken);
        if(isForbidden)
            return;

        // CancellationToken.None keeps this check from being cut short when the request is
        // cancelled.
        await this._authorizer.AssertAuthorizationAsync(Operation.EditSettings, CancellationToken.None);

        LicenseToken licenseKeyState;
        // Only "license" and "trial" are accepted; any other type returns without saving, and a
        // trial saves the empty token.
        switch(viewModel.LicenseType)
        {
            case "license":
                licenseKeyState = LicenseToken.Create(viewModel.LicenseName, viewModel.LicenseKey); break;
            case "trial":
                licenseKeyState = LicenseToken.Empty; break;
            default:
                return;
        }

        await this._licenseWriter.SaveAsync(licenseKeyState, cancellationToken);
    }
}
