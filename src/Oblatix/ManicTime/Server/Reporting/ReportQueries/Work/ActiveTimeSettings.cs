using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

/// <summary>
/// Gaps between active intervals shorter than MinimumAwayTime count as active.
/// </summary>
public record ActiveTimeSettings(TimeSpanSeconds MinimumAwayTime);
