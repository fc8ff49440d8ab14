using Oblatix.ManicTime.Server.Querying;
using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

public record WorkTimeline(int OwnerId, WorkTimelineTimes Times)
{
    public static WorkTimeline Create(
        ActivityTimeTimeline timeline,
        DayStartShift dayStartShift,
        ActiveTimeSettings activeTimeSettings)
    {
        var activeTimes = timeline.ActiveTimes.Merge(TimeSpan.FromSeconds((long)activeTimeSettings.MinimumAwayTime));

        return new WorkTimeline(
            timeline.OwnerId,
            new WorkTimelineTimes(
                activeTimes,
                timeline.TaggedTimes?.OrderBy(static a => a.Start).ToArray(),
                activeTimes.Length > 0 ? DateOnly.FromDateTime(activeTimes[0].Start - dayStartShift.Offset) : null,
                // An end right at a day start ends the day before it.
                activeTimes.Length > 0
                    ? DateOnly.FromDateTime(activeTimes[^1].End - dayStartShift.Offset - TimeSpan.FromTicks(1))
                    : null));
    }
}
