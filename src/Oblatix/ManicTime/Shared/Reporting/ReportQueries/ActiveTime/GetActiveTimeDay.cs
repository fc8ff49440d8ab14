/*
 * Names one active day of a report group by its Date.
 */
namespace Oblatix.ManicTime.Shared.Reporting.ReportQueries.ActiveTime;

public record GetActiveTimeDay(Date Day);
