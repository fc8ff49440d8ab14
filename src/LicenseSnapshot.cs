/// <summary>
/// Record pairing a license token scope with an options snapshot.
/// </summary>
internal record LicenseSnapshot(LicenseToken Scope, OptionSnapshot Options)
{
    /// <summary>
    /// Shared default built from an empty token and fixed option values.
    /// </summary>
    public static readonly LicenseSnapshot Default = new LicenseSnapshot(LicenseToken.Empty, new OptionSnapshot(false, null, NumberHelper.mpg(5)));
}
