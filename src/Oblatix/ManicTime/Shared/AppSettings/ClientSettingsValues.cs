namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// The client settings; Global holds the global entries as JSON text.
/// </summary>
public record ClientSettingsValues(string? Global);
