using Microsoft.Extensions.Logging;

namespace Oblatix.ManicTime.Shared.Timelines;

/// <summary>
/// This server holds no timeline store, so it logs what it is asked to do.
/// </summary>
public class TimelineService : ITimelineService
{
    private readonly ILogger<TimelineService> _logger;

    public TimelineService(ILogger<TimelineService> logger)
    {
        _logger = logger;
    }

    public Task DeleteAllInBackgroundAsync(int userId, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Deleting all timelines of user {userId}.", userId);
        return Task.CompletedTask;
    }
}
