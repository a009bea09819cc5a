/*
 * On success, adds a round-based buff to the owner's team that extends drag time (extend type 1)
 * or merge time (type 2), provided both the round count and the extra time are above zero. Other
 * extend types add nothing, and base.OnSuccess always runs.
 */
using AntiCheatTools.ProtectedTypes;

public class AS_TimeBonus : BaseActiveSkill
{
	private floatProtected _extendTime;

	private int _extendType;

	private intProtected _round;

	public AS_TimeBonus(int round, float extendTime, int extendType)
	{
		_extendTime = (floatProtected)extendTime;
		_extendType = extendType;
		_round = (intProtected)round;
	}

	protected override void OnSuccess()
	{
		if ((int)_round > 0 && (float)_extendTime > 0f)
		{
			if (_extendType == 1)
			{
				BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.BonusDragTime, BuffType.BonusDragTime, (float)_extendTime, (int)_round, BuffTime.Round, description);
			}
			else if (_extendType == 2)
			{
				BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(owner.TeamIndex, iconId, BuffState.BonusMergeTime, BuffType.BonusMergeTime, (float)_extendTime, (int)_round, BuffTime.Round, description);
			}
		}
		base.OnSuccess();
	}
}
