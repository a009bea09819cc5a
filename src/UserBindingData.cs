/// <summary>
/// Holds a binding's type, name and email; name and email start as empty strings rather than null.
/// </summary>
public class UserBindingData
{
	public enum Type
	{
		Facebook,
	}

	public Type type;
	public string email = string.Empty;
	public string name = string.Empty;
}
