/*
 * Grants an acceleration buff when cast, carrying a drop ratio and a merge ratio for a set time.
 * The constructor keeps the three values in protected floats and forwards the remaining arguments
 * to AS_SelfBoost. OnSuccess turns the values back into plain floats, packs drop and then merge
 * into an object list, and registers the buff with PlayerBuffManager before the base success
 * handling runs.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_Acceleration : AS_SelfBoost
{
	private ProtectedTypes.floatProtected _dropRatio;
	private ProtectedTypes.floatProtected _mergeRatio;
	private ProtectedTypes.floatProtected _time;
	private BuffTime _buffType;
	
	
	public AS_Acceleration(float dropRatio, float mergeRatio, float time, BuffTime buffType, int duration = 0, int boostType = 0, float boostRatio = 0, int skillMagnitudeType = -1) : base(duration, boostType, boostRatio, skillMagnitudeType)
	{
		_dropRatio = dropRatio;
		_mergeRatio = mergeRatio;
		_time = time;
		_buffType = buffType;
	}
	protected override void OnSuccess()
	{
		List<object> obj = new List<object>();
		obj.Add((float)_dropRatio);
		obj.Add((float)_mergeRatio);
		BaseSingleton<PlayerBuffManager>.GetInstance().AddActiveSkillBuff(-1, iconId, BuffState.Acceleration, BuffType.Acceleration, 0, (float)_time, _buffType, description, obj, false);
		base.OnSuccess();
	}
}
