using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// The server's settings, kept in one JSON file. The server holds only the global scope.
/// </summary>
public class GlobalAppSettings
{
    private readonly string _path;
    private readonly SemaphoreSlim _writeLock = new(1, 1);
    private GlobalAppSettingsSnapshot _snapshot;

    public GlobalAppSettings(IConfiguration configuration)
    {
        _path = configuration["SettingsFile"];
        _snapshot = Read();
    }

    /// <summary>
    /// The "DomainUserFormat" setting; Allowed when unset.
    /// </summary>
    public DomainUserFormat DomainUserFormat => GetSnapshot().Get<DomainUserFormat>("DomainUserFormat");

    public IGlobalAppSettingsSnapshot GetSnapshot(string? tenantId = null, bool reload = false) =>
        GetSnapshotForGlobalScope(tenantId, reload);

    public IGlobalAppSettingsSnapshot GetSnapshotForGlobalScope(string? tenantId, bool reload)
    {
        if (reload)
            _snapshot = Read();
        return _snapshot;
    }

    public async Task<IGlobalAppSettingsUpdater> GetUpdaterForGlobalScopeAsync(CancellationToken cancellationToken)
    {
        await _writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        return new Updater(this, _snapshot);
    }

    private GlobalAppSettingsSnapshot Read() =>
        File.Exists(_path)
            ? JsonSerializer.Deserialize<GlobalAppSettingsSnapshot>(File.ReadAllText(_path))
            : new GlobalAppSettingsSnapshot(null, null);

    private class Updater : IGlobalAppSettingsUpdater
    {
        private readonly GlobalAppSettings _owner;
        private GlobalAppSettingsSnapshot _snapshot;

        public Updater(GlobalAppSettings owner, GlobalAppSettingsSnapshot snapshot)
        {
            _owner = owner;
            _snapshot = snapshot;
        }

        public ClientSettingsValues GetClientSettings() => _snapshot.GetClientSettings();

        public void SetClientSettings(ClientSettingsValues clientSettings) =>
            _snapshot = _snapshot with { ClientSettings = clientSettings };

        public async Task CommitAsync(CancellationToken cancellationToken)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_owner._path)));
            await File.WriteAllTextAsync(_owner._path, JsonSerializer.Serialize(_snapshot), cancellationToken).ConfigureAwait(false);
            _owner._snapshot = _snapshot;
        }

        public void Dispose() => _owner._writeLock.Release();
    }
}
