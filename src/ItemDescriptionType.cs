// The server sends the number.
public enum ItemDescriptionType
{
	THUR_SAT_SUN,
}
