namespace Oblatix.ManicTime.Shared.Users;

public static class EnumerableExtensions
{
    /// <summary>
    /// An array as it is, anything else copied into one.
    /// </summary>
    public static T[] ToArrayFast<T>(this IEnumerable<T> source) => source as T[] ?? source.ToArray();
}
