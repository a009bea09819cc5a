/*
 * Active skill that counts teammates of the listed races in slots 0 to 5. If any match, it applies
 * HP, attack and recovery enhancement buffs that share one factor, which grows with that count.
 * The team's old max HP is recorded before the buffs, and BuffCurrentHp runs after them, so that
 * order is kept.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_BoostByRaceAmount : BaseActiveSkill
{
	private List<RacialType> _race;
	private ProtectedTypes.floatProtected _factor;
	private ProtectedTypes.floatProtected _step;
	private ProtectedTypes.intProtected _duration;
	private BuffTime _timeType;

	public AS_BoostByRaceAmount(List<RacialType> race, float factor, float step, int duration, BuffTime timeType)
	{
		this._race = race;
		this._factor = (ProtectedTypes.floatProtected)factor;
		this._step = (ProtectedTypes.floatProtected)step;
		this._duration = (ProtectedTypes.intProtected)duration;
		this._timeType = timeType;
	}

	protected override void OnSuccess()
	{
		int num = 0;
		// Slots 0 to 5 are scanned and empty slots are skipped. _race must be non-null here.
		for (int i = 0; i < 6; i++)
		{
			TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(i);
			if (teammate != null && this._race.Contains(teammate.Race))
			{
				num++;
			}
		}
		// With no matching teammate, no buff is added, but base.OnSuccess still runs.
		if (num > 0)
		{
			List<object> list = new List<object>();
			if (this._race != null)
			{
				for (int j = 0; j < this._race.Count; j++)
				{
					list.Add(this._race[j]);
				}
			}
			// Called before the HP buff is added; keep it first.
			BaseSingleton<TeamController>.GetInstance().SetOldMaxHp();
			// The factor is base plus count times step: factor 1.2, step 0.1 and three matches
			// give 1.5. The same value is used for all three buffs.
			BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.HpEnhance, BuffType.HpEnhance, (float)this._factor + (float)num * (float)this._step, (int)this._duration, this._timeType, this.description, list, false);
			BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.AttackEnhance, BuffType.AttackEnhance, (float)this._factor + (float)num * (float)this._step, (int)this._duration, this._timeType, this.description, list, false);
			BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.RecoveryEnhance, BuffType.RecoveryEnhance, (float)this._factor + (float)num * (float)this._step, (int)this._duration, this._timeType, this.description, list, false);
			BaseSingleton<TeamController>.GetInstance().BuffCurrentHp();
		}
		base.OnSuccess();
	}
}
