/*
 * Writes a license token into the global client settings as its string form. Default-kind keys are
 * first confirmed with the license data provider, and the settings are then changed through a
 * global-scope updater and committed within the same using block.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Server;
using Oblatix.ManicTime.Server.ClientSettings.Dto;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;

class LicenseSaver
{
	private readonly GlobalAppSettings globalAppSettings;

	private readonly LicenseDataProvider licensingServer;

	public LicenseSaver(
		GlobalAppSettings globalAppSettings,
		LicenseDataProvider licensingServer)
	{
		this.globalAppSettings = globalAppSettings;
		this.licensingServer = licensingServer;
	}

	public async Task SaveAsync(LicenseToken type, CancellationToken cancellationToken = default(CancellationToken))
	{
			// Only Default-kind tokens are checked with the provider. Other kinds, such as
			// evaluation, are saved without a lookup, while an unknown key throws before the
			// settings are opened.
			if (type.Kind == LicenseKind.Default)
			{
				if (licensingServer.CheckLicense(type.Key, type.Value) == null)
				{
					throw new InvalidOperationException("License not found. Provide another license key");
				}
			}
			ClientSettingsLicensingDto data = new ClientSettingsLicensingDto();
			data.License = type.ToLicenseString();
			using (IGlobalAppSettingsUpdater updater = await globalAppSettings.GetUpdaterForGlobalScopeAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
			{
				var clientSettings = updater.GetClientSettings();
				// The client settings are copied with only Global replaced, and the Licensing
				// entry in that section is set to the new data.
				updater.SetClientSettings(clientSettings with
				{
					Global = new DynamicSettings(clientSettings.Global).Update("Licensing", data).Serialize()
				});
				await updater.CommitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
	}
}
