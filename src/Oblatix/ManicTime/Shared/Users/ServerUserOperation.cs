/*
 * Lists the per-user operations that UserAllowedOperationsBuilder can grant.
 */
namespace Oblatix.ManicTime.Shared.Users;

public enum ServerUserOperation
{
    Delete,
    Archive,
    Unarchive,
    ResetPassword
}
