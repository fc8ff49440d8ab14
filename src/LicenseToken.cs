/// <summary>
/// Holds a license kind with a key and value, which the constructor trims, and converts them to and
/// from one stored string. Evaluation becomes the fixed text "Evaluation Mode", and Default with a
/// non-empty key and value becomes the two joined by " - ". Anything else becomes an empty string.
/// Parsing returns null for blank text and otherwise splits on " - ", taking the first two pieces,
/// so "AB12 - X9" gives key "AB12" and value "X9".
/// </summary>
internal record LicenseToken
{
    private readonly LicenseKind kind;
    private readonly string key;
    private readonly string keyValue;

    public LicenseToken(LicenseKind kind, string key, string value)
    {
        this.kind = kind;
        this.key = key?.Trim();
        keyValue = value?.Trim();
    }

    public LicenseKind Kind
    {
        get => kind;
        init => kind = value;
    }

    public string Key => key;

    public string Value => keyValue;

    public static LicenseToken Create(string key, string value)
    {
        return new LicenseToken(LicenseKind.Default, key, value);
    }

    public string ToLicenseString()
    {
        if (Kind == LicenseKind.Evaluation)
            return "Evaluation Mode";
        if (Kind == LicenseKind.Default && !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(Value))
            return Key + " - " + Value;
        return string.Empty;
    }

    public static LicenseToken Parse(string s)
    {
        if (string.IsNullOrWhiteSpace(s))
            return null;
        if (s == "Evaluation Mode")
            return new LicenseToken(LicenseKind.Evaluation, null, null);
        var parts = s.Split(new[] { " - " }, System.StringSplitOptions.None);
        return new LicenseToken(LicenseKind.Default, parts[0], parts[1]);
    }

    public void Deconstruct(out LicenseKind kind, out string key, out string value)
    {
        kind = Kind;
        key = Key;
        value = Value;
    }

    public static readonly LicenseToken Empty = new LicenseToken(LicenseKind.Evaluation, null, null);
}
