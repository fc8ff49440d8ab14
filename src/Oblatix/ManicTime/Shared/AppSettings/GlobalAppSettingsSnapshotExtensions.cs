namespace Oblatix.ManicTime.Shared.AppSettings;

public static class GlobalAppSettingsSnapshotExtensions
{
    /// <summary>
    /// The "AuthenticationType" setting, e.g. "Windows"; null when unset.
    /// </summary>
    public static string AuthenticationType(this IGlobalAppSettingsSnapshot appSettingsSnapshot) =>
        appSettingsSnapshot.Get<string>("AuthenticationType");
}
