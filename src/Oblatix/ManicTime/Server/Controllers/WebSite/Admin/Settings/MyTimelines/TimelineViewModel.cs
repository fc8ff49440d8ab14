/*
 * Shape of one timeline in the admin settings: owner, schema, display names, last update, change
 * counter, optional version and device, and a delete flag.
 */
namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.MyTimelines;

public class TimelineViewModel
{
    public string Username { get; set; }
    public string? TimelineKey { get; set; }
    public string SchemaName { get; set; }
    public string DisplayName { get; set; }
    public DateTime UpdatedUtcTime { get; set; }
    public int CurrentChangeId { get; set; }
    public string? Version { get; set; }
    public string? DeviceDisplayName { get; set; }
    public bool CanDelete { get; set; }
}
