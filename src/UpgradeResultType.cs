/// <summary>
/// Three outcomes numbered 0 to 2; Normal is the default.
/// </summary>
public enum UpgradeResultType
{
	Normal, OneHaft, Double,
}
