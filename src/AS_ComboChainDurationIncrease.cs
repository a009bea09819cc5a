/*
 * Time-bonus skill that registers a ComboChainDurationIncrease buff with its increase, duration
 * and time unit. It then runs the AS_TimeBonus success logic with the round and extend settings
 * given to its base.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_ComboChainDurationIncrease : AS_TimeBonus
{
	private ProtectedTypes.floatProtected _increase;
	/// <summary>
	/// Duration is a float and is passed to the buff as-is, unlike the int durations of the other
	/// skills here.
	/// </summary>
	private ProtectedTypes.floatProtected _duration;
	private BuffTime _timeType;

	public AS_ComboChainDurationIncrease(float increase, float duration, BuffTime timeType, int round = 0, float extendTime = 0, int extendType = 0) : base(round, extendTime, extendType)
	{
		this._increase = (ProtectedTypes.floatProtected)increase;
		this._duration = (ProtectedTypes.floatProtected)duration;
		this._timeType = timeType;
	}

	protected override void OnSuccess()
	{
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, this.iconId, BuffState.ComboChainDurationIncrease, BuffType.ComboChainDurationIncrease, (float)this._increase, (float)this._duration, this._timeType, this.description, null, false);
		base.OnSuccess();
	}
}
