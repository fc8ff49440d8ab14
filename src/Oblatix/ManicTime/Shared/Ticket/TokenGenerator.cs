/*
 * An empty class that Program registers with the container as itself.
 */
namespace Oblatix.ManicTime.Shared.Ticket;

public class TokenGenerator
{
}
