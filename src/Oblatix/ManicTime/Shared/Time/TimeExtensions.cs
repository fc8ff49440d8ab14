namespace Oblatix.ManicTime.Shared.Time;

public static class TimeExtensions
{
    public static TimeSpanSeconds Sum<T>(this IEnumerable<T> source, Func<T, TimeSpanSeconds> selector)
        => source.Aggregate(TimeSpanSeconds.Zero, (sum, a) => sum + selector(a));

    public static bool IsWeekend(this DateOnly date) => date.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;

    /// <summary>
    /// Each date from this one through <paramref name="to"/>, both ends included.
    /// </summary>
    public static IEnumerable<DateOnly> Through(this DateOnly from, DateOnly to)
    {
        for (var date = from; date <= to; date = date.AddDays(1))
        {
            yield return date;
        }
    }
}
