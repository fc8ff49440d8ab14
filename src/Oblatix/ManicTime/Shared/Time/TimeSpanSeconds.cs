/*
 * Wraps a long count of seconds so that lengths of time are added, subtracted, compared and cast
 * explicitly, never converted by accident. TimeOnlySeconds subtraction returns one, and
 * TimeExtensions.Sum folds a sequence into one starting from Zero.
 */
namespace Oblatix.ManicTime.Shared.Time;

/// <summary>
/// A length of time in whole seconds.
/// </summary>
public readonly record struct TimeSpanSeconds(long Seconds)
{
    /// <summary>
    /// The seed for sums, as in TimeExtensions.Sum.
    /// </summary>
    public static TimeSpanSeconds Zero { get; } = new(0);

    public static TimeSpanSeconds FromSeconds(long seconds) => new(seconds);

    public static TimeSpanSeconds operator +(TimeSpanSeconds a, TimeSpanSeconds b) => new(a.Seconds + b.Seconds);

    /// <summary>
    /// The result is not clamped, so a shorter length minus a longer one gives a negative count.
    /// </summary>
    public static TimeSpanSeconds operator -(TimeSpanSeconds a, TimeSpanSeconds b) => new(a.Seconds - b.Seconds);

    public static bool operator <(TimeSpanSeconds a, TimeSpanSeconds b) => a.Seconds < b.Seconds;

    public static bool operator >(TimeSpanSeconds a, TimeSpanSeconds b) => a.Seconds > b.Seconds;

    /// <summary>
    /// Tests read figures as seconds through this cast, e.g. (long)summary.WorkTime.
    /// </summary>
    public static explicit operator long(TimeSpanSeconds a) => a.Seconds;

    /// <summary>
    /// Narrows to int, so only lengths within int range come through unchanged.
    /// </summary>
    public static explicit operator int(TimeSpanSeconds a) => (int)a.Seconds;

    public static explicit operator TimeSpanSeconds(long seconds) => new(seconds);
}
