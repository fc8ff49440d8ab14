namespace Oblatix.ManicTime.Server.WorkFreeDays.Models;

public record WorkFreeDay(DateOnly Date);
