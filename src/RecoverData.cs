/*
 * Holds one recover amount in an intProtected, which ClearData resets to zero.
 */
using AntiCheatTools.ProtectedTypes;

public class RecoverData
{
	public intProtected recover;

	public void ClearData()
	{
		recover = 0;
	}
}
