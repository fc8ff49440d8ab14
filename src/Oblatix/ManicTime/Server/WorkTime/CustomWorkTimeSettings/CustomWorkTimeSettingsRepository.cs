using Microsoft.Extensions.Logging;

namespace Oblatix.ManicTime.Server.WorkTime.CustomWorkTimeSettings;

/// <summary>
/// This server holds no custom work-time store, so it logs what it is asked to do.
/// </summary>
public class CustomWorkTimeSettingsRepository : ICustomWorkTimeSettingsRepository
{
    private readonly ILogger<CustomWorkTimeSettingsRepository> _logger;

    public CustomWorkTimeSettingsRepository(ILogger<CustomWorkTimeSettingsRepository> logger)
    {
        _logger = logger;
    }

    public Task DeleteAllAsync(int userId, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Deleting all custom work time settings of user {userId}.", userId);
        return Task.CompletedTask;
    }
}
