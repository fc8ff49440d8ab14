using Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Personal.Dashboard;

/// <summary>
/// How CreateGrouped groups timelines, and whose work settings a group takes.
/// </summary>
public record DayWorkSummaryGrouping<TGroup>(Func<WorkTimeline, TGroup> GetGroup, Func<TGroup, int> GetUserId);
