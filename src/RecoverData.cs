using AntiCheatTools.ProtectedTypes;

// A teammate's share of the round's healing (AttackController keeps one per team slot and clears them each round).
public class RecoverData
{
	public intProtected recover;

	public void ClearData()
	{
		recover = 0;
	}
}
