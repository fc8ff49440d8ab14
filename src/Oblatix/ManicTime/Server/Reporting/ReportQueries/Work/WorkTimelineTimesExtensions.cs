using Oblatix.ManicTime.Shared.Intervals;

namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

public static class WorkTimelineTimesExtensions
{
    /// <summary>
    /// One user's timelines as one: overlaps merged, tagged times null only when all are null.
    /// </summary>
    public static WorkTimelineTimes JoinTimes(this WorkTimelineTimes[] times) => new(
        times.SelectMany(static a => a.ActiveTimes).Merge(TimeSpan.Zero),
        times.All(static a => a.TaggedTimes is null)
            ? null
            : times.SelectMany(static a => a.TaggedTimes ?? []).Merge(TimeSpan.Zero),
        times.Min(static a => a.FirstActivityStartDate),
        times.Max(static a => a.LastActivityEndDate));

    /// <summary>
    /// Orders the intervals and joins those that overlap, touch or lie less than minimumGap apart.
    /// </summary>
    internal static TimeInterval[] Merge(this IEnumerable<TimeInterval> intervals, TimeSpan minimumGap)
    {
        var joined = new List<TimeInterval>();
        foreach (var interval in intervals.OrderBy(static a => a.Start))
        {
            var gap = joined.Count > 0 ? interval.Start - joined[^1].End : TimeSpan.MaxValue;
            if (gap <= TimeSpan.Zero || gap < minimumGap)
            {
                joined[^1] = joined[^1] with { End = interval.End > joined[^1].End ? interval.End : joined[^1].End };
            }
            else
            {
                joined.Add(interval);
            }
        }
        return joined.ToArray();
    }
}
