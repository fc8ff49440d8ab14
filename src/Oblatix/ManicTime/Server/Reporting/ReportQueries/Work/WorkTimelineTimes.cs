using Oblatix.ManicTime.Shared.Intervals;

namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

/// <summary>
/// Ordered, joined active intervals; tagged ones, or null without tag data; the shifted days of
/// the first and last activity (null without activity).
/// </summary>
public record WorkTimelineTimes(
    TimeInterval[] ActiveTimes,
    TimeInterval[]? TaggedTimes,
    DateOnly? FirstActivityStartDate,
    DateOnly? LastActivityEndDate);
