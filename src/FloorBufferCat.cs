// Parsed by name from floor data.
public enum FloorBufferCat
{
	/// <summary>
	/// Renaming a member breaks parsing of floor data that uses the old name.
	/// </summary>
	Attribute, Race, LimitComboAttackRatio, Series, Char,
}
