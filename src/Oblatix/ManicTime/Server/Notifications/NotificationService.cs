using Microsoft.Extensions.Logging;

namespace Oblatix.ManicTime.Server.Notifications;

/// <summary>
/// Nothing in this server reads notifications back, so they are written to the log.
/// </summary>
public class NotificationService
{
    private readonly ILogger<NotificationService> _logger;

    public NotificationService(ILogger<NotificationService> logger)
    {
        _logger = logger;
    }

    public Task CreateAdminNotificationAsync(string title, string message, CancellationToken cancellationToken)
    {
        _logger.LogWarning("Admin notification: {title}. {message}", title, message);
        return Task.CompletedTask;
    }
}
