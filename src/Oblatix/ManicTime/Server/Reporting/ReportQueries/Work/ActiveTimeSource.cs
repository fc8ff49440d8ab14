namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

/// <summary>
/// What work time is: by default the span from the first to the last activity of a day.
/// </summary>
public enum ActiveTimeSource
{
    FirstToLastActivity,
    ActiveTime,
}
