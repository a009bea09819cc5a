/// <summary>
/// Pairs a character state with an integer duration.
/// </summary>
public class TeamStatus
{
	public CharState state;
	public int duration;
}
