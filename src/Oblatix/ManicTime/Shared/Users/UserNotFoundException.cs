/*
 * An exception type with no members beyond those of Exception.
 */
namespace Oblatix.ManicTime.Shared.Users;

public class UserNotFoundException : Exception
{
}
