namespace Oblatix.ManicTime.Server.WorkTime.CustomWorkTimeSettings;

public interface ICustomWorkTimeSettingsRepository
{
    Task DeleteAllAsync(int userId, CancellationToken cancellationToken);
}
