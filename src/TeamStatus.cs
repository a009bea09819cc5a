// A state on a teammate (bind, no attack...) and the rounds it still lasts.
public class TeamStatus
{
	public CharState state;
	public int duration;
}
