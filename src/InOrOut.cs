/// <summary>
/// Two-way flag; ResetPosition uses it to choose the target position.
/// </summary>
public enum InOrOut
{
	In, Out,
}
