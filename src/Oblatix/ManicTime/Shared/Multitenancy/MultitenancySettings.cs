/*
 * An empty class, resolved through IMultitenancySettings by Program's container.
 */
namespace Oblatix.ManicTime.Shared.Multitenancy;

public class MultitenancySettings : IMultitenancySettings
{
}
