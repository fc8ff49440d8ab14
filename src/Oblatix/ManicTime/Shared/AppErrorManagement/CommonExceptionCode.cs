namespace Oblatix.ManicTime.Shared.AppErrorManagement;

public enum CommonExceptionCode
{
    UserIdCardNumberOrLoginNotUnique,
    FailedCreatingUser
}
