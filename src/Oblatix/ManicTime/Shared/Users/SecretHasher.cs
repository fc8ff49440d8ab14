using System.Security.Cryptography;
using System.Text;

namespace Oblatix.ManicTime.Shared.Users;

public static class SecretHasher
{
    private const int ChecksumLength = 8;

    /// <summary>
    /// SHA-256 of the text, as hex.
    /// </summary>
    public static string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));

    /// <summary>
    /// The value with its checksum appended.
    /// </summary>
    public static string CalculateApplicationChecksum(string value) => value + Hash(value)[..ChecksumLength];

    /// <summary>
    /// The value back from a text that CalculateApplicationChecksum gave; throws when the checksum
    /// does not match.
    /// </summary>
    public static string ReadApplicationChecksum(string text)
    {
        var value = text.Length >= ChecksumLength ? text[..^ChecksumLength] : "";
        if (CalculateApplicationChecksum(value) != text)
            throw new ArgumentException("The checksum does not match.", nameof(text));
        return value;
    }
}
