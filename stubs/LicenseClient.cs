// Stand-in for the licence service client. The licence service can't be reached from here, so every
// key is refused.

internal class LicenseClient
{
    public ManagedLicense kqv(string storeKey, string data) => null;
}
