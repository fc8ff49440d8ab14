namespace Oblatix.ManicTime.Server.Reporting.ReportQueries.Work;

public record WorkSettingsByUserIdParameters(
    int[] UserIds,
    WorkSettings Default,
    IReadOnlyDictionary<int, WorkSettings> CustomWorkSettings);
