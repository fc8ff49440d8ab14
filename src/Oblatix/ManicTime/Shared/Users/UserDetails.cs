/*
 * Carries a user's name as returned by GetUserDetailsAsync.
 */
namespace Oblatix.ManicTime.Shared.Users;

public record UserDetails(string Name);
