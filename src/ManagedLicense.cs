/*
 * Subclasses System.ComponentModel.License to hold a key, product name and seat count fixed at
 * construction; Dispose does nothing because only these values are held.
 */
using System.ComponentModel;

class ManagedLicense : License
{
    private readonly string _licenseKey;
    private readonly int _quantity;
    private readonly string _name;

    public ManagedLicense(string licenseKey, int quantity, string name)
    {
        this._licenseKey = licenseKey;
        this._quantity = quantity;
        this._name = name;
    }

    public override string LicenseKey => this._licenseKey;
    public string ProductName => this._name;
    public int SeatCount => this._quantity;

    public override void Dispose()
    {
    }
}
