// The server sends the number.
public enum AttributeType
{
	/// <summary>
	/// farmDarkness aliases Heal (5). ToString of 5 may give either name.
	/// </summary>
	Water, Fire, Wind, Thunder, Nihility, Heal, None, farmDarkness = Heal,
}
