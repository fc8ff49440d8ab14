namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// Holds the settings' write lock until disposed; nothing is written before CommitAsync.
/// </summary>
public interface IGlobalAppSettingsUpdater : IDisposable
{
    ClientSettingsValues GetClientSettings();

    void SetClientSettings(ClientSettingsValues clientSettings);

    Task CommitAsync(CancellationToken cancellationToken);
}
