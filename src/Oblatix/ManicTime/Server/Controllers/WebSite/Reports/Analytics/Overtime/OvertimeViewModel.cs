/*
 * Builds the overtime report from work summaries keyed by group and then by date, making one row
 * per group and report totals summed over the rows. A date is a work day if any of its entries
 * expects time above zero, and a work-free day if all its entries expect zero and some entry
 * worked. When the range starts today, rows keep only id, name and group expected time. Totals use
 * nullable Sum, which skips null figures, so such rows add nothing.
 */
using Oblatix.ManicTime.Server.Reporting.ReportQueries.GroupWork;
using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Reports.Analytics.Overtime;

public class OvertimeViewModel
{
    public int? TotalDaysUnder { get; set; }

    public int? TotalOvertime { get; set; }

    public int? TotalWorkDays { get; set; }

    public OvertimeRowViewModel[] Rows { get; set; }

    public static OvertimeViewModel CreateFromResult(
        Dictionary<DayWorkSummaryGroup, Dictionary<DateOnly, GroupDayWorkSummary[]>> dayWorkSummaryMapWithUsernames,
        bool isTodayFirstInRange)
    {
        var rows = dayWorkSummaryMapWithUsernames.Select(
                a =>
                {
                    var summariesByDate = a.Value;
                    var row = new OvertimeRowViewModel
                              {
                                  GroupId = a.Key.GroupId,
                                  GroupName = a.Key.Name,
                                  GroupExpectedWorkTime = (int?)summariesByDate.FirstOrDefault()
                                                                .Value?.FirstOrDefault()?.ExpectedWorkTime,
                              };

                    // Last day of interval has not passed yet, so we'll leave the row blank.
                    if (isTodayFirstInRange)
                    {
                        return row;
                    }
                    else if (summariesByDate.Any())
                    {
                        // Work days and work-free days cannot overlap, because one needs an entry
                        // above zero and the other needs all entries at zero.
                        var workDaySummaries = summariesByDate.Where(kv => kv.Value.Any(c => c.ExpectedWorkTime > TimeSpanSeconds.Zero)).ToArray();
                        // Free days need zero expected time for every entry and some time worked, so
                        // idle free days never appear in the row and no day is in both sets.
                        var workFreeDaySummaries = summariesByDate.Where(
                                kv => kv.Value.All(c => c.ExpectedWorkTime == TimeSpanSeconds.Zero) && kv.Value.Any(c => c.WorkTime > TimeSpanSeconds.Zero))
                            .ToArray();

                        row.WorkDaysWorkTime = (int?)workDaySummaries.Sum(
                            kv => kv.Value.Sum(c => c.WorkTime)
                        );
                        row.ExpectedWorkTime = (int?)workDaySummaries.Sum(
                            kv => kv.Value.Sum(c => c.ExpectedWorkTime)
                        );
                        row.WorkFreeDaysWorkTime = (int?)workFreeDaySummaries.Sum(
                            kv => kv.Value.Sum(c => c.WorkTime)
                        );
                        row.WorkDays = workDaySummaries.Length;

                        // Work-free time counts wholly as overtime; for example 30 worked against
                        // 28 expected on work days plus 5 on free days gives 7.
                        row.Overtime = (row.WorkDaysWorkTime - row.ExpectedWorkTime) + row.WorkFreeDaysWorkTime;

                        row.WorkFreeDays = workFreeDaySummaries.Length;
                        row.TotalWorkTime = row.WorkFreeDaysWorkTime + row.WorkDaysWorkTime;
                        // Counts summary entries with work above zero, not dates, so a date with
                        // two working entries adds two.
                        row.TotalWorkDays = workDaySummaries.Sum(
                            kv => kv.Value.Count(
                                c => c.WorkTime > TimeSpanSeconds.Zero
                            )
                        );
                        // Work-day entries above expected, plus each work-free day once, since any
                        // work on such a day exceeds its zero expectation.
                        row.TotalDaysOver = workDaySummaries.Sum(
                                                   kv => kv.Value.Count(
                                                       c => c.WorkTime > c.ExpectedWorkTime
                                                   )
                                               )
                                            + row.WorkFreeDays;
                        // Entries that exactly meet their expected time count neither as over nor
                        // as under.
                        row.TotalDaysUnder = workDaySummaries.Sum(
                            kv => kv.Value.Count(
                                c => c.WorkTime < c.ExpectedWorkTime
                            )
                        );
                    }

                    // Also reached for a group with no dates, whose figures stay null.
                    return row;
                }
            )
            .ToArray();

        return new OvertimeViewModel
               {
                   TotalWorkDays = rows.Sum(a => a.TotalWorkDays),
                   TotalDaysUnder = rows.Sum(a => a.TotalDaysUnder),
                   TotalOvertime = rows.Sum(a => a.Overtime),
                   Rows = rows,
               };
    }
}
