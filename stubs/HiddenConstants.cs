// Stand-in for the hidden-constant tables: the real tables hide the server's own strings, numbers and
// key formatting. Nothing is decoded here: each id is returned as given.

internal static class TextLookup
{
    public static string mpa(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
}

internal static class NumberHelper
{
    public static int mpg(int id) => id;
}

internal static class CodeFormatter
{
    public static string krw(string text) => text;
}
