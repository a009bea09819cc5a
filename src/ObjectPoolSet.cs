/// <summary>
/// Pool set identifiers; CardButton is set to 1, not 0.
/// </summary>
public enum ObjectPoolSet
{
	CardButton = 1,
}
