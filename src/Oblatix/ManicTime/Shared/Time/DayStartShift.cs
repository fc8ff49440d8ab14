namespace Oblatix.ManicTime.Shared.Time;

/// <summary>
/// How long after midnight a day starts.
/// </summary>
public readonly record struct DayStartShift(TimeSpan Offset);
