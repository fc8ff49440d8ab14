namespace Oblatix.ManicTime.Server.Security;

public enum Operation
{
    EditSettings,
    ModifyNotAllowed
}
