using System.Text.Json;

namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// The settings file's content: stored values by key, and the client settings.
/// </summary>
public record GlobalAppSettingsSnapshot(Dictionary<string, JsonElement>? Settings, ClientSettingsValues? ClientSettings)
    : IGlobalAppSettingsSnapshot
{
    public T Get<T>(string key) =>
        Settings != null && Settings.TryGetValue(key, out var value) ? value.Deserialize<T>() : default;

    public ClientSettingsValues GetClientSettings() => ClientSettings ?? new ClientSettingsValues(null);
}
