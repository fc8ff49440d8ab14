/*
 * Adds a shortcut that reads the string setting "mailing.url" from a global settings snapshot,
 * with no default or check.
 */
using Oblatix.ManicTime.Shared.AppSettings;

namespace Oblatix.ManicTime.Server.Mailing;

public static class GlobalAppSettingsSnapshotMailingExtensions
{
    public static string MailingUrl(this IGlobalAppSettingsSnapshot appSettingsSnapshot) =>
        appSettingsSnapshot.Get<string>("mailing.url");
}
