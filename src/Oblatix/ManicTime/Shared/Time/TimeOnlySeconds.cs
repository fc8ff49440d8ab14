namespace Oblatix.ManicTime.Shared.Time;

/// <summary>
/// A time of day in whole seconds since midnight (0–86399).
/// </summary>
public readonly record struct TimeOnlySeconds(int Seconds)
{
    /// <summary>
    /// The clock difference from b forward to a: equal times give 0, 22:00 to 02:00 gives 4 h.
    /// </summary>
    public static TimeSpanSeconds operator -(TimeOnlySeconds a, TimeOnlySeconds b)
        => new(((a.Seconds - b.Seconds) % 86400 + 86400) % 86400);
}
