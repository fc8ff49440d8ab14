/*
 * Holds a start and end DateTime, the input that GetTimeIntervalsByShiftedDay cuts by day.
 */
namespace Oblatix.ManicTime.Shared.Intervals;

public record TimeInterval(DateTime Start, DateTime End);
