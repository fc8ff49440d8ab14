namespace Oblatix.ManicTime.Server.ClientSettings.Dto;

/// <summary>
/// The global client settings' entries.
/// </summary>
public class ClientSettingsGlobalDto
{
    public ClientSettingsLicensingDto Licensing { get; set; }
}
