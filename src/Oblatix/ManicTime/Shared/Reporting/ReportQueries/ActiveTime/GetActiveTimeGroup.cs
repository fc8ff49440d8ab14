/*
 * Carries a group's id and name, its optional average active start and end times, and its active
 * days.
 */
namespace Oblatix.ManicTime.Shared.Reporting.ReportQueries.ActiveTime;

public record GetActiveTimeGroup(
    string GroupId,
    string GroupName,
    TimeSpan? ActiveAverageStartTime,
    TimeSpan? ActiveAverageEndTime,
    GetActiveTimeDay[] ActiveDays);
