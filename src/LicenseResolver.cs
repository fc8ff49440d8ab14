/*
 * Reads the stored license string from global client settings and turns it into a license
 * snapshot. Evaluation entries get the default snapshot without any provider lookup, while other
 * keys are checked through the license data provider.
 */
using Oblatix.ManicTime.Server;
using Oblatix.ManicTime.Server.ClientSettings.Dto;
using Oblatix.ManicTime.Shared.AppSettings;

internal class LicenseResolver
{
	private readonly GlobalAppSettings globalAppSettings;

	private readonly LicenseDataProvider licensingServer;

	public LicenseResolver(GlobalAppSettings globalAppSettings, LicenseDataProvider licensingServer)
	{
		this.globalAppSettings = globalAppSettings;
		this.licensingServer = licensingServer;
	}

	public LicenseSnapshot Resolve()
	{
		ClientSettingsLicensingDto licensing = globalAppSettings.GetSnapshotForGlobalScope(null, false).GetClientSettings().DeserializeGlobal().Licensing;
		// A missing, empty or whitespace-only license string parses to null, so having no stored
		// license resolves to null.
		var user = LicenseToken.Parse(licensing?.License);
		if (user == null)
		    return null;
		if (user.Kind == LicenseKind.Evaluation)
		    return LicenseSnapshot.Default;
		var lic = licensingServer.CheckLicense(user.Key, user.Value);
		if (lic == null)
			return null;
		return new LicenseSnapshot(user, lic);
	}
}
