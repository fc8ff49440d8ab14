/*
 * Immutable outcome of checking a license: an error message, a free-upgrade expiration date and a
 * quantity, each of which may be null.
 */
namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.License;

public class LicenseCheckResult
{
    /// <summary>
    /// Shared instances: Null has every value null, while InvalidLicenseKey and Expired set only
    /// the error message.
    /// </summary>
    public static LicenseCheckResult Null = new LicenseCheckResult(null, null, null);
    public static LicenseCheckResult InvalidLicenseKey = new LicenseCheckResult("Invalid", null, null);
    public static LicenseCheckResult Expired = new LicenseCheckResult("Expired", null, null);

    public LicenseCheckResult(string? errorMessage, DateTime? freeUpgradeExpirationDate, int? quantity)
    {
        this.ErrorMessage = errorMessage;
        this.FreeUpgradeExpirationDate = freeUpgradeExpirationDate;
        this.Quantity = quantity;
    }

    public string? ErrorMessage { get; }
    public DateTime? FreeUpgradeExpirationDate { get; }
    public int? Quantity { get; }
}
