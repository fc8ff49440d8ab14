/// <summary>
/// Returns a fixed text label for volume licensing on every call.
/// </summary>
class LicenseLabel
{
	public string Label()
	{
		return "Volume licensing";
	}
}
