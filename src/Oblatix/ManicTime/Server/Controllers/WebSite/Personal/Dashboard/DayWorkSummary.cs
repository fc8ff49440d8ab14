/*
 * Builds per-day work summaries over an inclusive date range, for one timeline or for groups of
 * timelines. CreateGrouped resolves work settings per owner, turns each timeline into work times,
 * groups them and calls CreateMany for each group. CreateMany buckets active and tagged intervals
 * by shifted day, then calls Create for every date. Create derives the workday flag, expected
 * time, work time, away time and tagged active time from that day's intervals. The record's
 * initializers then recompute start, end and total active time from ActiveTimes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Server.LeaveOfAbsence;
using Oblatix.ManicTime.Server.Querying;
using Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;
using Oblatix.ManicTime.Server.WorkFreeDays.Models;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Intervals;
using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Personal.Dashboard;

public record DayWorkSummary(
    DateOnly Date,
    WorkFreeDay WorkFreeDay,
    LeaveType LeaveType,
    bool IsAfterFirstActivityTime,
    TimeSpanSeconds WorkTime,
    bool ShouldBeAtWork,
    TimeSpanSeconds ExpectedWorkTime,
    TimeSpanSeconds? TaggedActiveTime,
    TimeSpanSeconds AwayTime,
    DayTimeInterval[] ActiveTimes)
{
    /// <summary>
    /// These values are set once from the constructor argument. ActiveStart takes the first
    /// interval's Start, so it is the day's earliest start only when the intervals are in order. It
    /// is null when ActiveTimes is empty.
    /// </summary>
    public TimeOnlySeconds? ActiveStart { get; } = GetActiveStart(ActiveTimes);

    public TimeOnlySeconds? ActiveEnd { get; } = GetActiveEnd(ActiveTimes);
    
    public TimeSpanSeconds ActiveTime { get; } = GetActiveTime(ActiveTimes);
    
    public bool IsWeekend => Date.IsWeekend();

    public bool IsWorkFreeDay => WorkFreeDay != null;
    
    /// <summary>
    /// Overtime can be negative: 6h of work against 8h expected gives -2h. On a non-work day the
    /// expected time is zero, so all of the work time counts.
    /// </summary>
    public TimeSpanSeconds Overtime => WorkTime - ExpectedWorkTime;

    /// <summary>
    /// Stays null when no tagging data was supplied, so that case is kept apart from a day with
    /// zero tagged time.
    /// </summary>
    public TimeSpanSeconds? UntaggedActiveTime => TaggedActiveTime is { } taggedActiveTime 
        ? ActiveTime - taggedActiveTime 
        : null;

    public static DayWorkSummary Create(
        DateOnly date,
        WorkFreeDay? workFreeDay,
        LeaveType? leaveType,
        bool isAfterFirstActivityTime,
        bool isBeforeLastActivityTime,
        bool isUserArchived,
        TimeSpanSeconds expectedWorkDayWorkTime,
        bool workTimeEqualsActiveTime,
        DayStartShift dayStartShift,
        DayTimeInterval[] activeTimes,
        DayTimeInterval[]? taggedTimes)
    {
        if (activeTimes is null) throw new ArgumentNullException(nameof(activeTimes));

        // A day counts only with no leave, no work-free day and no weekend, on or after the first
        // activity. For archived users it must also be on or before the last activity, so they
        // stop accruing expected time afterwards.
        var shouldBeAtWork = leaveType is null
                             && workFreeDay is null
                             && !date.IsWeekend()
                             && isAfterFirstActivityTime
                             && (isBeforeLastActivityTime || !isUserArchived);
        var expectedWorkTime = shouldBeAtWork ? expectedWorkDayWorkTime : TimeSpanSeconds.Zero;
        // Sums the overlap lengths between the active and tagged intervals. Null taggedTimes
        // yields null, while an empty array yields 0.
        var taggedActiveTime = taggedTimes is not null
            ? (TimeSpanSeconds?) activeTimes.IntervalIntersectionsFromOrderedIntervals(taggedTimes, dayStartShift)
                .SelectMany(static a => a.IntervalIntersections)
                .Sum(static a => (long)(a.End - a.Start))
            : null;
        var activeTime = GetActiveTime(activeTimes);
        // Otherwise work time is the span from the first start to the last end, gaps included;
        // 09:00 to 17:30 gives 30600 seconds. Equal start and end is treated as a full
        // 86400-second day.
        var workTime = workTimeEqualsActiveTime
            ? activeTime
            : activeTimes.Any()
                ? GetActiveEnd(activeTimes)!.Value == GetActiveStart(activeTimes)!.Value
                    ? new TimeSpanSeconds(86400L)
                    : GetActiveEnd(activeTimes)!.Value - GetActiveStart(activeTimes)!.Value
                : TimeSpanSeconds.Zero;
        // With active-time mode, away time sums the gaps built from one interval's End to the next
        // one's Start; 9–12 and 13–17 gives 3600 seconds. Otherwise it is the span minus the
        // active time.
        var awayTime = workTimeEqualsActiveTime
            ? TimeSpanSeconds.FromSeconds(activeTimes
                .SelectWithPrevious(static (a, b) => new DayTimeInterval(a.End, b.Start))
                .Sum(static a => (long)(a.End - a.Start)))
            : workTime - activeTime;

        return new DayWorkSummary(
            date,
            workFreeDay,
            leaveType,
            isAfterFirstActivityTime,
            workTime,
            shouldBeAtWork,
            expectedWorkTime,
            taggedActiveTime,
            awayTime,
            activeTimes);
    }
    
    public static IEnumerable<DayWorkSummary> CreateMany(
        WorkTimelineTimes timelineTimes,
        DateOnly from,
        DateOnly to,
        bool isUserArchived,
        WorkSettings workSettings)
    {
        // Days without activity have no key here. The lookup below gives them an empty array, so
        // Create yields zero times for them.
        var activeTimesByDay = timelineTimes.ActiveTimes
            .GetTimeIntervalsByShiftedDay(workSettings.DayStartShift)
            .ToDictionary(static a => a.Key, static a => a.Value);
        // The null-conditional keeps missing tag data null rather than empty, which carries
        // through to a null TaggedActiveTime.
        var taggedTimesByDay = timelineTimes.TaggedTimes?
            .GetTimeIntervalsByShiftedDay(workSettings.DayStartShift)
            .ToDictionary(static a => a.Key, static a => a.Value);

        return from
            .Through(to)
            .Select(date =>
            {
                // SingleOrDefault throws if two work-free entries share the same date.
                var workFreeDate = workSettings.WorkFreeDays.SingleOrDefault(c => c.Date == date);
                var leaveType = workSettings.Leaves.GetValueOrDefault(date);
                var activeTimes = activeTimesByDay.GetValueOrDefault(date) ?? Array.Empty<DayTimeInterval>();
                var taggedTimes = taggedTimesByDay is not null
                    ? taggedTimesByDay.GetValueOrDefault(date) ?? Array.Empty<DayTimeInterval>()
                    : null;
                // The first and last activity flags compare each date with the timeline's first
                // start date and last end date.
                return (
                    Date: date,
                    WorkFreeDate: workFreeDate,
                    LeaveType: leaveType,
                    ActiveTimes: activeTimes,
                    TaggedTimes: taggedTimes,
                    IsAfterFirstActivityTime: date >= timelineTimes.FirstActivityStartDate,
                    IsBeforeLastActivityTime: date <= timelineTimes.LastActivityEndDate
                );
            })
            .Select(a => Create(
                a.Date, 
                a.WorkFreeDate, 
                a.LeaveType, 
                a.IsAfterFirstActivityTime, 
                a.IsBeforeLastActivityTime,
                isUserArchived,
                workSettings.ExpectedWorkDayWorkTime, 
                workSettings.ActiveTimeSource != default,
                workSettings.DayStartShift,
                a.ActiveTimes,
                a.TaggedTimes));
    }
    
    public static Dictionary<TGroup, DayWorkSummary[]> CreateGrouped<TGroup>(
        DayWorkSummaryCreateGroupedParameters<TGroup> parameters)
    {
        // Settings are looked up by owner id, so an owner missing from this dictionary throws
        // KeyNotFoundException.
        var workSettingsByUserId = WorkSettings.CreateByUserId(parameters.WorkSettingsByUserIdParameters);

        // Each group's timelines are merged with JoinTimes before CreateMany. Archive status and
        // settings both come from the user id derived from the group key.
        return parameters.ActivityTimeTimelines
            .Select(a => WorkTimeline.Create(a, workSettingsByUserId[a.OwnerId].DayStartShift, parameters.ActiveTimeSettings))
            .GroupBy(parameters.Grouping.GetGroup)
            .ToDictionary(
                static a => a.Key,
                a => CreateMany(
                        a.Select(c => c.Times).ToArray().JoinTimes(),
                        parameters.From,
                        parameters.To,
                        isUserArchived: parameters.ArchivedUserIds.Contains(parameters.Grouping.GetUserId(a.Key)),
                        workSettingsByUserId[parameters.Grouping.GetUserId(a.Key)])
                    .ToArray());
    }

    private static TimeOnlySeconds? GetActiveStart(DayTimeInterval[] a) => a.FirstOrDefault()?.Start;

    private static TimeOnlySeconds? GetActiveEnd(DayTimeInterval[] a) => a.LastOrDefault()?.End;

    /// <summary>
    /// A zero-length interval counts as a full 86400-second day, matching the work-time rule in
    /// Create.
    /// </summary>
    private static TimeSpanSeconds GetActiveTime(DayTimeInterval[] a) => (TimeSpanSeconds) a
        .Sum(static c => c.End == c.Start ? 86400L : (long)(c.End - c.Start));
}
