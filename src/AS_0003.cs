/*
 * Widens the next-block preview when the skill succeeds and restores it once the player's attack
 * ends.
 */
using AntiCheatTools;

public class AS_0003 : BaseActiveSkill
{
	
	protected override void OnSuccess()
	{
		NextBlockUiManager.GetInstance().ExtendNextBlock();
		base.OnSuccess();
	}
	public override void OnEndPlayerAttack()
	{
		NextBlockUiManager.GetInstance().RestoreNextBlock();
	}
}
