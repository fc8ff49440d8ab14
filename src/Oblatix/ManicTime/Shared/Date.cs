namespace Oblatix.ManicTime.Shared;

public readonly record struct Date(DateOnly Value)
{
    /// <summary>
    /// Midnight at the start of this date.
    /// </summary>
    public DateTime StartDateTime() => Value.ToDateTime(TimeOnly.MinValue);
}
