/*
 * Wraps a long value and writes it with invariant-culture digits.
 */
using System.Globalization;

namespace Oblatix.ManicTime.Shared;

public record RandomSequence(long Value)
{
    public string Format() => Value.ToString(CultureInfo.InvariantCulture);
}
