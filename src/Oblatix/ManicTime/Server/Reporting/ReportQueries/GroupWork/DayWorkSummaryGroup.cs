namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.GroupWork;

public record DayWorkSummaryGroup(string GroupId, string Name);
