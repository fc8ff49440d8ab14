/// <summary>
/// Looks a licence key up; null when the key is not found.
/// </summary>
internal interface LicenseDataProvider
{
    OptionSnapshot? CheckLicense(string serialNumber, string data);
}
