/// <summary>
/// Default is zero, so an unset field means Default, not linear.
/// </summary>
public enum EaseType
{
	Default, linear,
}
