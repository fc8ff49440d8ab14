/*
 * Pairs a ServerUser with a flag that tells whether it was created.
 */
namespace Oblatix.ManicTime.Shared.Users;

public record GetOrCreateUserResult(ServerUser ServerUser, bool Created);
