/*
 * Feeds hand-built per-day work summaries into the overtime and active-days view models and checks
 * the totals they compute, with no host involved. Overtime takes, for each group, a map from days
 * to member summaries of worked and expected seconds.
 */
using Oblatix.ManicTime.Server.Controllers.WebSite.Reports.Analytics.Dashboard;
using Oblatix.ManicTime.Server.Controllers.WebSite.Reports.Analytics.Overtime;
using Oblatix.ManicTime.Server.Reporting.ReportQueries.GroupWork;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Reporting.ReportQueries.ActiveTime;
using Oblatix.ManicTime.Shared.Time;

namespace Server.Tests;

public class OvertimeAndActiveDaysTests
{
    [Theory]
    [InlineData(false, "5 1 154800 18000 5 1 | 18000 5 1")]
    [InlineData(true, "      | 0 0 0")]
    public void Overtime_Totals40HoursAgainst38PlusASaturday_OrABlankRowWhenTodayIsFirst(bool isTodayFirstInRange, string expected)
    {
        // Monday to Friday 9, 9, 8, 8 and 6 h against 7.6 h each; 3 h on Saturday, none on Sunday.
        var workHours = new[] { 9, 9, 8, 8, 6, 3, 0 };
        // The days run from Monday 5 to Sunday 11 January 2026. 27360 s is 7.6 h expected on each
        // weekday, and 0 at the weekend.
        var days = Enumerable.Range(0, 7).ToDictionary(
            a => new DateOnly(2026, 1, 5 + a),
            a => new[] { new GroupDayWorkSummary(new(workHours[a] * 3600), new(a < 5 ? 27360 : 0)) });

        var result = OvertimeViewModel.CreateFromResult(new() { [new("1", "Ann")] = days }, isTodayFirstInRange);

        var row = Assert.Single(result.Rows);
        Assert.Equal(27360, row.GroupExpectedWorkTime);
        // Worked example: 43 h = 154800 s against 5 × 27360 = 136800 s gives 18000 s (5 h) of
        // overtime. Days over are Monday to Thursday plus Saturday, and the only day under is
        // Friday. A Sunday with no work is not counted as a work-free day. When today is first in
        // range, the row's six figures are empty and the totals are zero, but the expected time is
        // still set.
        Assert.Equal(expected, $"{row.WorkDays} {row.WorkFreeDays} {row.TotalWorkTime} {row.Overtime} {row.TotalDaysOver} {row.TotalDaysUnder} | {result.TotalOvertime} {result.TotalWorkDays} {result.TotalDaysUnder}");
    }

    [Fact]
    public void Overtime_CountsAGroupDayWithAMemberOffOnce()
    {
        // Ann works 8 h against 7.6 h; Bob is off that day but works 2 h.
        var day = new[] { new GroupDayWorkSummary(new(8 * 3600), new(27360)), new GroupDayWorkSummary(new(2 * 3600), new(0)) };

        // One group day holds two member summaries: 10 h = 36000 s against 27360 s gives 8640 s of
        // overtime. The day counts once as a work day, but each member above expectation counts as
        // a day over, so there are 2.
        var row = Assert.Single(OvertimeViewModel.CreateFromResult(new() { [new("1", "Team")] = new() { [new DateOnly(2026, 1, 5)] = day } }, false).Rows);

        Assert.Equal("1 0 36000 8640 2", $"{row.WorkDays} {row.WorkFreeDays} {row.TotalWorkTime} {row.Overtime} {row.TotalDaysOver}");
    }

    [Fact]
    public void ActiveDaysGroup_ListsWorkingDaysWithoutWorkAsAbsent()
    {
        static DateTime Day(int day) => new(2026, 1, day);
        var group = new ActiveDaysGroupViewModel(new GetActiveTimeGroup("1", "Ann", null, null, []))
        {
            WorkedWorkDays = [new(new Date(new DateOnly(2026, 1, 5))), new(new Date(new DateOnly(2026, 1, 7)))],
            AllWorkDays = [Day(5), Day(6), Day(7), Day(8)],
        };

        // Absent days are the work days that have no worked entry, here the 6th and the 8th.
        Assert.Equal(new[] { Day(6), Day(8) }, group.AbsentDays);
    }
}
