using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Shared.Intervals;

/// <summary>
/// A part of one day; a start equal to the end is the whole day.
/// </summary>
public record DayTimeInterval(TimeOnlySeconds Start, TimeOnlySeconds End);
