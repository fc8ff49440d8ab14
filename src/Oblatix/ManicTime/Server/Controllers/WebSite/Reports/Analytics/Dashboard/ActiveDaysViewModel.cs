/*
 * Shapes the dashboard's active-days data: a date range plus one view model per group. Each group
 * model copies id, name, average start and end times and active days from a GetActiveTimeGroup.
 * The worked work days, worked work-free days and all work days arrays are left for the caller to
 * set, and the counts and absent days are recomputed from them on every read, so those arrays must
 * be set first.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Oblatix.ManicTime.Shared.Reporting.ReportQueries.ActiveTime;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Reports.Analytics.Dashboard;

public class ActiveDaysResult
{
    public ActiveDaysGroupViewModel[] Groups { get; set; }

    public Shared.Date FromDate { get; set; }

    public Shared.Date ToDate { get; set; }
}

public class ActiveDaysGroupViewModel
{
    public string GroupId { get; set; }

    public string GroupName { get; set; }

    public ActiveDaysGroupViewModel(GetActiveTimeGroup activeTimeGroup)
    {
        this.GroupId = activeTimeGroup.GroupId;
        this.GroupName = activeTimeGroup.GroupName;

        this.ActiveAverageStartTime = activeTimeGroup.ActiveAverageStartTime;
        this.ActiveAverageEndTime = activeTimeGroup.ActiveAverageEndTime;
        this.ActiveDays = activeTimeGroup.ActiveDays;
    }

    public TimeSpan? ActiveAverageStartTime { get; set; }

    public TimeSpan? ActiveAverageEndTime { get; set; }

    public GetActiveTimeDay[] ActiveDays { get; set; }

    public DateTime? FirstActivityDate { get; set; }

    public GetActiveTimeDay[] WorkedWorkDays { get; set; }

    public GetActiveTimeDay[] WorkedWorkFreeDays { get; set; }

    [NotMapped]
    public int NoOfWorkingWorkDays => WorkedWorkDays.Length;

    [NotMapped]
    public int NoOfWorkingWorkFreeDays => WorkedWorkFreeDays.Length;

    public DateTime[] AllWorkDays { get; set; }

    /// <summary>
    /// Work days with no worked work day on the same start date; Except also drops duplicates, so
    /// Mon, Tue, Wed with Mon and Wed worked gives Tue.
    /// </summary>
    public DateTime[] AbsentDays
        => AllWorkDays.Except(WorkedWorkDays.Select(a => a.Day.StartDateTime())).ToArray();

    [NotMapped]
    public int NoOfAbsentDays => AbsentDays.Length;

    public bool WasEverActiveBeforeRange { get; set; }
}
