// Fixed by the code: Water..Nihility 0..4 (damage matrix, filters, colour tables), Heal 5 (the white shield colour).
// The server sends the number.
public enum AttributeType
{
	Water, Fire, Wind, Thunder, Nihility, Heal, None, farmDarkness = Heal,
}
