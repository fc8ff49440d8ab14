/*
 * Declares deleting all of a user's timelines; TimelineService implements it by logging.
 */
namespace Oblatix.ManicTime.Shared.Timelines;

public interface ITimelineService
{
    Task DeleteAllInBackgroundAsync(int userId, CancellationToken cancellationToken);
}
