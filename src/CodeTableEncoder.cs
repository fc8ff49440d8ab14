/*
 * Maps text to bytes, one per character, through a table built once in which each character of a
 * lookup string maps to its index; lookups upper-case first.
 */
using System.Linq;

using System;

internal static class CodeTableEncoder
{
    private static readonly System.Collections.Generic.Dictionary<char, byte> CharToByte;
    static CodeTableEncoder() {
        // A repeated character in the lookup string makes ToDictionary throw here.
        CharToByte = TextLookup.mpa(35385)
           .Select((a, c) => new CharByteEntry<char, byte>(a, (byte)c))
           .ToDictionary(a => a.Char, a => a.Value);
    }

    public static byte[] Encode(String text) {
        if (text is null)
            return null;
        // Output length always equals input length.
        var bytes = new byte[text.Length];
        for (int index = 0; index < bytes.Length; index++)
            bytes[index] = Encode(text[index]);
        return bytes;
    }

    private static byte Encode(char character) {
        // A character missing from the table, even after upper-casing, raises ArgumentException.
        if (!CharToByte.TryGetValue(char.ToUpper(character), out var value))
            throw new ArgumentException($"{character}{TextLookup.mpa(35416)}", TextLookup.mpa(35396));
        return value;
    }
}
