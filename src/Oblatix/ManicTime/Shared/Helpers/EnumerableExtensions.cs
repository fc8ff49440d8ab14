namespace Oblatix.ManicTime.Shared.Helpers;

public static class EnumerableExtensions
{
    /// <summary>
    /// One result per item after the first, from that item and the one before it.
    /// </summary>
    public static IEnumerable<TResult> SelectWithPrevious<T, TResult>(this IEnumerable<T> source, Func<T, T, TResult> selector)
    {
        using var items = source.GetEnumerator();
        if (!items.MoveNext())
        {
            yield break;
        }
        var previous = items.Current;
        while (items.MoveNext())
        {
            yield return selector(previous, items.Current);
            previous = items.Current;
        }
    }
}
