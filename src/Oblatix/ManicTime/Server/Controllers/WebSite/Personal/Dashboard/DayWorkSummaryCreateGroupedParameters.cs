using Oblatix.ManicTime.Server.Querying;
using Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Personal.Dashboard;

public record DayWorkSummaryCreateGroupedParameters<TGroup>(
    ActivityTimeTimeline[] ActivityTimeTimelines,
    DayWorkSummaryGrouping<TGroup> Grouping,
    WorkSettingsByUserIdParameters WorkSettingsByUserIdParameters,
    ActiveTimeSettings ActiveTimeSettings,
    int[] ArchivedUserIds,
    DateOnly From,
    DateOnly To);
