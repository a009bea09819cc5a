/*
 * Active skill that registers a ComboIncrease buff whose value is the combo increase, with the
 * chance passed as the only entry of the extra list.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_ComboIncrease : BaseActiveSkill
{
	private ProtectedTypes.floatProtected _chance;
	private ProtectedTypes.intProtected _increase;
	private ProtectedTypes.intProtected _duration;
	private BuffTime _timeType;

	public AS_ComboIncrease(float chance, int increase, int duration, BuffTime timeType)
	{
		this._chance = (ProtectedTypes.floatProtected)chance;
		this._increase = (ProtectedTypes.intProtected)increase;
		this._duration = (ProtectedTypes.intProtected)duration;
		this._timeType = timeType;
	}

	protected override void OnSuccess()
	{
		// The chance is unwrapped to a plain float before boxing, so entry 0 of the list is a
		// float.
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.ComboIncrease, BuffType.ComboIncrease, (int)this._increase, (int)this._duration, this._timeType, this.description, new List<object>
		{
			(float)this._chance
		}, false);
		base.OnSuccess();
	}
}
