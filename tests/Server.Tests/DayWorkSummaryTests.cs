/*
 * Checks DayWorkSummary's per-day figures in whole hours. Work is measured from first to last
 * activity or as active time, and away time is the difference. Expected work is counted only on
 * working days, and tagged time only where it overlaps activity. Multi-day intervals are split per
 * day, and several users' timelines each follow their own settings. All dates fall in January
 * 2026, whose 5th is a Monday and 10th a Saturday.
 */
using Oblatix.ManicTime.Server.Controllers.WebSite.Personal.Dashboard;
using Oblatix.ManicTime.Server.LeaveOfAbsence;
using Oblatix.ManicTime.Server.Querying;
using Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;
using Oblatix.ManicTime.Server.WorkFreeDays.Models;
using Oblatix.ManicTime.Shared.Intervals;
using Oblatix.ManicTime.Shared.Time;

namespace Server.Tests;

public class DayWorkSummaryTests
{
    /// <summary>
    /// Seconds per hour; all figures are built and compared as multiples of it.
    /// </summary>
    private const long H = 3600;

    /// <summary>
    /// Expects 8 hours on a working day; the other settings are default or empty.
    /// </summary>
    private static readonly WorkSettings EightHours = new(default, TimeSpanSeconds.FromSeconds(8 * H), default, [], new Dictionary<DateOnly, LeaveType>());

    /// <summary>
    /// Turns fractional hours into seconds since midnight, e.g. 9.5 gives 34200.
    /// </summary>
    private static DayTimeInterval Hours(double from, double to) => new(new((int)(from * H)), new((int)(to * H)));

    /// <summary>
    /// Starts fromHour hours into the given January day and lasts the given hours, e.g. Span(6, 0,
    /// 54) runs from the 6th at 00:00 to the 8th at 06:00.
    /// </summary>
    private static TimeInterval Span(int day, double fromHour, double hours)
    {
        var start = new DateTime(2026, 1, day).AddHours(fromHour);
        return new(start, start.AddHours(hours));
    }

    /// <summary>
    /// Integer division by H, so only whole-hour values compare exactly; every case below uses
    /// whole hours.
    /// </summary>
    private static (int Day, long Work, long Active, long Expected) InHours(DayWorkSummary a)
        => (a.Date.Day, (long)a.WorkTime / H, (long)a.ActiveTime / H, (long)a.ExpectedWorkTime / H);

    /// <summary>Active 09:00–10:00 and 13:00–17:00 on the given date.</summary>
    private static DayWorkSummary Create(
        DateOnly date,
        bool workTimeEqualsActiveTime = false,
        DayTimeInterval[]? taggedTimes = null,
        WorkFreeDay? workFreeDay = null,
        LeaveType? leaveType = null,
        bool isBeforeLastActivityTime = true,
        bool isUserArchived = false)
        => DayWorkSummary.Create(date, workFreeDay, leaveType, true, isBeforeLastActivityTime, isUserArchived,
            EightHours.ExpectedWorkDayWorkTime, workTimeEqualsActiveTime, default, [Hours(9, 10), Hours(13, 17)], taggedTimes);

    [Theory]
    [InlineData(false, 8)]
    [InlineData(true, 5)]
    public void Create_CountsWorkFromFirstToLastActivity_OrAsActiveTime(bool workTimeEqualsActiveTime, long workHours)
    {
        // The activity spans 09:00 to 17:00, which is 8 h of work, while active time is 1 h + 4 h
        // = 5 h.
        var summary = Create(new DateOnly(2026, 1, 5), workTimeEqualsActiveTime);

        // Away time is 8 h − 5 h = 3 h in both cases, since it is measured against the
        // first-to-last span.
        Assert.Equal((workHours * H, 5 * H, 3 * H), ((long)summary.WorkTime, (long)summary.ActiveTime, (long)summary.AwayTime));
    }

    [Theory]
    [InlineData(5, null, true)]
    [InlineData(10, null, false)]
    [InlineData(5, "work-free day", false)]
    [InlineData(5, "leave", false)]
    [InlineData(5, "after last activity", true)]
    [InlineData(5, "archived, after last activity", false)]
    public void Create_ExpectsWorkOnWorkingDaysOnly(int day, string? rule, bool shouldBeAtWork)
    {
        var date = new DateOnly(2026, 1, day);

        // A null rule leaves isBeforeLastActivityTime true, because null != true holds; only rules
        // ending in "after last activity" set it false, and only "archived…" sets the user as
        // archived.
        var summary = Create(
            date,
            workFreeDay: rule == "work-free day" ? new WorkFreeDay(date) : null,
            leaveType: rule == "leave" ? new LeaveType("Holiday") : null,
            isBeforeLastActivityTime: rule?.EndsWith("after last activity") != true,
            isUserArchived: rule?.StartsWith("archived") == true);

        // Being after the last activity alone still expects work; combined with an archived user
        // it does not, and neither does the Saturday on the 10th.
        Assert.Equal((shouldBeAtWork, shouldBeAtWork ? 8 * H : 0), (summary.ShouldBeAtWork, (long)summary.ExpectedWorkTime));
    }

    [Theory]
    [InlineData(new[] { 8, 9.5, 11, 12, 16, 18 }, 1.5)]
    [InlineData(new double[0], 0.0)]
    [InlineData(null, null)]
    public void Create_CountsTaggedTimeOverActiveTimeOnly_NullWithoutTagData(double[]? taggedHours, double? expectedHours)
    {
        // Chunk(2) pairs the numbers into intervals: 08–09.5, 11–12 and 16–18.
        var summary = Create(new DateOnly(2026, 1, 5), taggedTimes: taggedHours?.Chunk(2).Select(a => Hours(a[0], a[1])).ToArray());

        // The overlaps with 09–10 and 13–17 are 09–09.5 and 16–17, so 0.5 h + 1 h = 1.5 h; an
        // empty array gives 0, and null gives null.
        Assert.Equal((long?)(expectedHours * H), (long?)summary.TaggedActiveTime);
    }

    [Fact]
    public void CreateMany_GivesADayEach_CountingWholeDaysAsTwentyFourHours()
    {
        // One interval of 54 hours, from the 6th at 00:00 to the 8th at 06:00.
        var times = new WorkTimelineTimes([Span(6, 0, 54)], null, new DateOnly(2026, 1, 6), new DateOnly(2026, 1, 8));

        var summaries = DayWorkSummary.CreateMany(times, new DateOnly(2026, 1, 5), new DateOnly(2026, 1, 9), false, EightHours);

        // The 6th and 7th fill whole days at 24 h, the 8th holds 00:00–06:00, the 9th expects 8 h
        // with no work, and the 5th is all zeros.
        Assert.Equal(
            new[] { (5, 0L, 0L, 0L), (6, 24, 24, 8), (7, 24, 24, 8), (8, 6, 6, 8), (9, 0, 0, 8) },
            summaries.Select(InHours));
    }

    [Fact]
    public void CreateGrouped_GivesEachUserADayEach_UnderOwnSettings_TimelinesJoined()
    {
        // User 1's two timelines join to 09:00–14:00. User 2, archived, starts days at 04:00: Monday
        // 22:00 to Tuesday 02:00, its 15 min gap closed, is Monday's; Tuesday is after the last activity.
        var shiftedSixHours = EightHours with { DayStartShift = new(TimeSpan.FromHours(4)), ExpectedWorkDayWorkTime = TimeSpanSeconds.FromSeconds(6 * H) };
        // Users 1 and 2 take EightHours unless the dictionary gives their own settings, as it does
        // for user 2; the half hour passed here exceeds user 2's 15-minute gap.
        var parameters = new DayWorkSummaryCreateGroupedParameters<int>(
            [new(1, [Span(5, 9, 3)], [Span(5, 8, 2)]), new(1, [Span(5, 11, 3)], null), new(2, [Span(5, 22, 1.75), Span(6, 0, 2)], null)],
            new(static a => a.OwnerId, static a => a),
            new([1, 2], EightHours, new Dictionary<int, WorkSettings> { [2] = shiftedSixHours }),
            new(TimeSpanSeconds.FromSeconds(H / 2)),
            [2],
            new DateOnly(2026, 1, 5),
            new DateOnly(2026, 1, 6));

        var result = DayWorkSummary.CreateGrouped(parameters);

        Assert.Equal(2, result.Count);
        // 09:00–12:00 and 11:00–14:00 join into 09:00–14:00, which is 5 h, against the 8 h
        // expected; Tuesday has no activity but still expects 8 h.
        Assert.Equal(new[] { (5, 5L, 5L, 8L), (6, 0, 0, 8) }, result[1].Select(InHours));
        // 22:00–23:45 plus 00:00–02:00, with the gap closed, gives 4 h against 6 h expected;
        // Tuesday expects 0.
        Assert.Equal(new[] { (5, 4L, 4L, 6L), (6, 0, 0, 0) }, result[2].Select(InHours));
        // User 1's tag 08:00–10:00 overlaps 09:00–14:00 for 1 h on Monday, and Tuesday gives 0;
        // user 2 has no tag data, so both days are null.
        Assert.Equal(new long?[] { H, 0, null, null }, result[1].Concat(result[2]).Select(a => (long?)a.TaggedActiveTime));
    }
}
