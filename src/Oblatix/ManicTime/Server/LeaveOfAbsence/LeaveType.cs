namespace Oblatix.ManicTime.Server.LeaveOfAbsence;

public record LeaveType(string Name);
