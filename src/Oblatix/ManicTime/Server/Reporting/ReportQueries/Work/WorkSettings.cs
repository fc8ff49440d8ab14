using Oblatix.ManicTime.Server.LeaveOfAbsence;
using Oblatix.ManicTime.Server.WorkFreeDays.Models;
using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

public record WorkSettings(
    DayStartShift DayStartShift,
    TimeSpanSeconds ExpectedWorkDayWorkTime,
    ActiveTimeSource ActiveTimeSource,
    WorkFreeDay[] WorkFreeDays,
    IReadOnlyDictionary<DateOnly, LeaveType> Leaves)
{
    /// <summary>
    /// Each listed user gets their custom settings, else the default ones.
    /// </summary>
    public static Dictionary<int, WorkSettings> CreateByUserId(WorkSettingsByUserIdParameters parameters)
        => parameters.UserIds
            .Distinct()
            .ToDictionary(
                static a => a,
                a => parameters.CustomWorkSettings.GetValueOrDefault(a) ?? parameters.Default);
}
