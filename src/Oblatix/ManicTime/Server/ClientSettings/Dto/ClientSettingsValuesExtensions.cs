using System.Text.Json;
using Oblatix.ManicTime.Shared.AppSettings;

namespace Oblatix.ManicTime.Server.ClientSettings.Dto;

public static class ClientSettingsValuesExtensions
{
    /// <summary>
    /// An empty DTO when no global settings are stored.
    /// </summary>
    public static ClientSettingsGlobalDto DeserializeGlobal(this ClientSettingsValues clientSettings) =>
        string.IsNullOrEmpty(clientSettings.Global)
            ? new ClientSettingsGlobalDto()
            : JsonSerializer.Deserialize<ClientSettingsGlobalDto>(clientSettings.Global);
}
