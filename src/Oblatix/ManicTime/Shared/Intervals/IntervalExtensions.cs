using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Shared.Intervals;

public static class IntervalExtensions
{
    private const int SecondsPerDay = 86400;

    /// <summary>
    /// Cuts the intervals at each shifted day start and keys the pieces, ordered, by their shifted
    /// day. A piece filling its whole day has start = end; pieces under a second are left out.
    /// </summary>
    public static Dictionary<DateOnly, DayTimeInterval[]> GetTimeIntervalsByShiftedDay(
        this IEnumerable<TimeInterval> intervals,
        DayStartShift dayStartShift)
    {
        var pieces = new List<(DateOnly Day, DayTimeInterval Interval)>();
        foreach (var interval in intervals.OrderBy(static a => a.Start))
        {
            for (var day = (interval.Start - dayStartShift.Offset).Date; ; day = day.AddDays(1))
            {
                var dayStart = day + dayStartShift.Offset;
                if (dayStart >= interval.End)
                {
                    break;
                }
                var start = interval.Start > dayStart ? interval.Start : dayStart;
                var end = interval.End < dayStart.AddDays(1) ? interval.End : dayStart.AddDays(1);
                if (end - start >= TimeSpan.FromSeconds(1))
                {
                    pieces.Add((DateOnly.FromDateTime(day), new DayTimeInterval(ToTime(start), ToTime(end))));
                }
            }
        }

        return pieces
            .GroupBy(static a => a.Day)
            .ToDictionary(static a => a.Key, static a => a.Select(static c => c.Interval).ToArray());
    }

    /// <summary>
    /// For each interval, the parts of <paramref name="others"/> inside it. Times are compared as
    /// seconds from the shifted day start, so a day crossing midnight compares in order.
    /// </summary>
    public static (DayTimeInterval Interval, DayTimeInterval[] IntervalIntersections)[] IntervalIntersectionsFromOrderedIntervals(
        this DayTimeInterval[] intervals,
        DayTimeInterval[] others,
        DayStartShift dayStartShift)
    {
        var dayStart = new TimeOnlySeconds((int)dayStartShift.Offset.TotalSeconds % SecondsPerDay);
        var othersFromDayStart = others.Select(a => FromDayStart(a, dayStart)).ToArray();

        return intervals
            .Select(a =>
            {
                var (start, end) = FromDayStart(a, dayStart);
                return (a, othersFromDayStart
                    .Where(c => c.Start < end && c.End > start)
                    .Select(c => new DayTimeInterval(
                        new TimeOnlySeconds((int)((Math.Max(c.Start, start) + dayStart.Seconds) % SecondsPerDay)),
                        new TimeOnlySeconds((int)((Math.Min(c.End, end) + dayStart.Seconds) % SecondsPerDay))))
                    .ToArray());
            })
            .ToArray();
    }

    private static TimeOnlySeconds ToTime(DateTime time) => new((int)(time.TimeOfDay.Ticks / TimeSpan.TicksPerSecond));

    /// <summary>
    /// An end at the day start is the end of the day.
    /// </summary>
    private static (long Start, long End) FromDayStart(DayTimeInterval interval, TimeOnlySeconds dayStart)
    {
        var end = (long)(interval.End - dayStart);
        return ((long)(interval.Start - dayStart), end == 0 ? SecondsPerDay : end);
    }
}
