using Microsoft.Extensions.Logging;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Screenshots;

/// <summary>
/// This server holds no screenshot store, so it logs what it is told.
/// </summary>
public class ScreenshotsDiagnosticsService
{
    private readonly ILogger<ScreenshotsDiagnosticsService> _logger;

    public ScreenshotsDiagnosticsService(ILogger<ScreenshotsDiagnosticsService> logger)
    {
        _logger = logger;
    }

    public Task UserCreatedAsync(ServerUser user, CancellationToken cancellationToken)
    {
        _logger.LogInformation("User {userId} created.", user.UserId);
        return Task.CompletedTask;
    }
}
