using Oblatix.ManicTime.Shared.Time;

namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.GroupWork;

public record GroupDayWorkSummary(TimeSpanSeconds WorkTime, TimeSpanSeconds ExpectedWorkTime);
