// Skill params from the server carry the number.
public enum AttackType
{
	/// <summary>
	/// Numbered 0 to 3 in order. Reordering changes what server numbers mean.
	/// </summary>
	Normal, Fixed, Gravity, IgnoreAttribute,
}
