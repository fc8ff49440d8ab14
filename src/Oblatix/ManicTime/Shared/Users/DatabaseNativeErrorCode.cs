/*
 * Names one native database error number so that code can compare against it.
 */
namespace Oblatix.ManicTime.Shared.Users;

public enum DatabaseNativeErrorCode
{
    UniqueConstraintViolation = 2627
}
