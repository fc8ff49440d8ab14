/*
 * One group's overtime figures; each figure is nullable so a row can leave figures unset when they
 * are not computed.
 */
namespace Oblatix.ManicTime.Server.Controllers.WebSite.Reports.Analytics.Overtime;

public class OvertimeRowViewModel
{
    public string GroupId { get; set; }
    public string GroupName { get; set; }

    public int? WorkDaysWorkTime { get; set; }

    public int? TotalWorkTime { get; set; }

    public int? TotalWorkDays { get; set; }

    public int? WorkDays { get; set; }

    public int? ExpectedWorkTime { get; set; }

    public int? WorkFreeDaysWorkTime { get; set; }

    public int? WorkFreeDays { get; set; }

    public int? Overtime { get; set; }

    public int? TotalDaysOver { get; set; }

    public int? TotalDaysUnder { get; set; }

    /// <summary>
    /// Expected time of the group's first listed summary entry, filled even when the other figures
    /// stay null.
    /// </summary>
    public int? GroupExpectedWorkTime { get; set; }
}
