/*
 * Runs the per-round drag countdown, the fever countdown and the eliminate-skill bar. Live values
 * sit in the data object that AddressProtectedManager returns on each access, and the modifiers
 * sit in protected float fields. The lazily built singleton subscribes to the battle's wait-drag
 * and fever-start events, and WaitDrag resets the round and recomputes the base time.
 * UpdateDragTime, CountDragTime and UpdateFever each advance by one frame's Time.deltaTime, while
 * isRoundEnd and IsFeverEnd report when a countdown reaches zero. Time gains go through
 * TowerAddDragTime, which caps them against the round ceiling.
 */
using AntiCheatTools.ProtectedTypes;
using UnityEngine;

// The base times (s) are not in the source.
public class RoundTimeController
{
	const float BASIC_DRAG_TIME = 5f;
	const float BASIC_MAX_DRAG_TIME = 20f;
	const float FEVER_TIME = 10f;

	private static RoundTimeController _instance;

	public static RoundTimeController GetInstance()
	{
		if (_instance == null)
			_instance = new RoundTimeController();
		return _instance;
	}

	public bool isPaused;

	/// <summary>
	/// Modifiers are read only by InitCurrentDragTime, so the Set/Add/Reduce calls take effect at
	/// the next WaitDrag, SetCurrentDragTime or ResetDragTime; a negative _fixedDragTime means no
	/// fixed time.
	/// </summary>
	private floatProtected _bonusDragTime = 0f;
	private floatProtected _reducedDragTime = 0f;
	private floatProtected _multiplyDragTime = 1f;
	private floatProtected _limit = 0f;
	private floatProtected _fixedDragTime = -1f;
	private floatProtected _totalDragTime = 0f;

	private RoundTimeController()
	{
		BattleController.WaitDragEvent += WaitDrag;
		BattleController.StartFeverEvent += _StartFever;
		_Data.MaxDiamondTime = FEVER_TIME;
		InitCurrentDragTime();
	}

	/// <summary>
	/// Clearing _instance lets the next GetInstance build a controller whose modifiers are back at
	/// their initial values.
	/// </summary>
	public void Destroy()
	{
		BattleController.WaitDragEvent -= WaitDrag;
		BattleController.StartFeverEvent -= _StartFever;
		_instance = null;
	}

	AddressProtected _Data { get { return AddressProtectedManager.GetInstance().GetData(); } }

	#region Values
	public float CurrentDragTime { get { return _Data.CurrentDragTime; } set { _Data.CurrentDragTime = value; } }
	public float CurrentFeverTime { get { return _Data.CurrentFeverTime; } }
	public float DiamondExtendDuration { get { return _Data.DiamondExtendDuration; } set { _Data.DiamondExtendDuration = value; } }
	public float TotalDragTime { get { return _totalDragTime; } }
	public float BasicDragTimeWithSkill { get { return _Data.BasicDragTime; } }
	public float BasicMaxDragTime { get { return BASIC_MAX_DRAG_TIME + _limit; } }
	#endregion

	#region Drag time
	public void InitCurrentDragTime()
	{
		PlayerBuffManager buffs = BaseSingleton<PlayerBuffManager>.GetInstance();
		// Example: bonus 2, buff 1, reduced 0 and multiplier 1.5 give (5 + 2 + 1) × 1.5 = 12 s;
		// with multiplier 3 the result is 24, which the clamp cuts to 20 + _limit.
		float time = _fixedDragTime >= 0f ? (float)_fixedDragTime : (BASIC_DRAG_TIME + _bonusDragTime + (buffs != null ? buffs.GetBonusDragTime() : 0f) - _reducedDragTime) * _multiplyDragTime;
		time = Mathf.Clamp(time, 0f, BasicMaxDragTime);
		_Data.BasicDragTime = time;
		_Data.CurrentDragTime = time;
		_Data.MaxMergeTime = BasicMaxDragTime;
	}

	public void WaitDrag()
	{
		isPaused = false;
		_totalDragTime = 0f;
		_Data.CurrentMergeTime = 0f;
		_Data.CurrentFeverTime = 0f;
		InitCurrentDragTime();
		if (UiTimer.GetInstance() != null)
		{
			UiTimer.GetInstance().OpenCover();
			UiTimer.GetInstance().SetTimerBar(1f);
			UiTimer.GetInstance().UpdateDragTimer(CurrentDragTime);
		}
	}

	public void SetCurrentDragTime(float time)
	{
		_fixedDragTime = time;
		InitCurrentDragTime();
	}

	public void ResetDragTime()
	{
		_fixedDragTime = -1f;
		InitCurrentDragTime();
	}

	/// <summary>
	/// Multipliers compound and additions accumulate: factor 2 applied twice leaves 4, and undoing
	/// it takes the inverse call, such as factor 0.5.
	/// </summary>
	public void SetMultiplyDragTime(float factor) { _multiplyDragTime *= factor; }
	public void SetReducedDragTime(float time) { _reducedDragTime += time; }
	public void SetBonusDragTime(float time) { _bonusDragTime += time; }
	public void ClearBonusDragTime(float time) { _bonusDragTime -= time; }
	public void AddLimit(float time) { _limit += time; }
	public void ReduceLimit(float time) { _limit -= time; }

	public void Pause(bool pause)
	{
		isPaused = pause;
	}

	public void CountDragTime()
	{
		if (!isPaused)
			_totalDragTime += Time.deltaTime;
	}

	public void UpdateDragTime()
	{
		if (isPaused)
			return;
		CurrentDragTime -= Time.deltaTime;
		if (UiTimer.GetInstance() != null)
		{
			// Example: 6 of 12 s gives a half bar; a zero base shows an empty bar instead of
			// dividing by zero, and the label stays at 0 once time goes negative.
			UiTimer.GetInstance().SetTimerBar(_Data.BasicDragTime > 0f ? Mathf.Clamp01(CurrentDragTime / _Data.BasicDragTime) : 0f);
			UiTimer.GetInstance().UpdateDragTimer(Mathf.Max(0f, CurrentDragTime));
		}
	}

	public bool isRoundEnd()
	{
		return CurrentDragTime <= 0f;
	}

	public void ForceEndTimer()
	{
		CurrentDragTime = 0f;
		_Data.CurrentFeverTime = 0f;
	}

	public bool CheckMergeBonusTime()
	{
		return BaseSingleton<BattleController>.GetInstance().IsInFeverMode || TotalDragTime + CurrentDragTime < BasicMaxDragTime;
	}

	public EliminateSkillTime TowerAddDragTime(int id, EliminateSkillTime skillTime, bool isMerge, bool isEliminateSkill, BlockType block, int eliminateSkillBuff)
	{
		float add = skillTime.timeToAdd;
		if (BaseSingleton<BattleController>.GetInstance().IsInFeverMode)
		{
			_Data.CurrentFeverTime += add;
		}
		else
		{
			// Example: ceiling 20, used 8 and remaining 9 leave room for 3, so a 5 s gain becomes
			// 3, and timeToAdd reports the 3 actually applied; in fever the gain goes uncapped to
			// the fever timer.
			add = Mathf.Clamp(add, 0f, BasicMaxDragTime - TotalDragTime - CurrentDragTime);
			CurrentDragTime += add;
			if (isMerge)
				_Data.CurrentMergeTime += add;
		}
		skillTime.timeToAdd = add;
		if (isEliminateSkill)
		{
			EliminateSkillManager manager = BaseSingleton<EliminateSkillManager>.GetInstance();
			float left = manager != null ? manager.skillTimeLeft : 0f;
			// Diamond blocks stack onto the running skill (3 s left + 4 gives 7) and extend
			// DiamondExtendDuration; other blocks keep the longer one (4). Max and current are set
			// equal, so the bar restarts full.
			if (block == BlockType.Diamond)
			{
				DiamondExtendDuration += skillTime.duration;
				skillTime.duration = left + skillTime.duration;
			}
			else
			{
				skillTime.duration = Mathf.Max(left, skillTime.duration);
			}
			_Data.MaxSkillTime = skillTime.duration;
			_Data.CurrentSkillDuration = skillTime.duration;
		}
		return skillTime;
	}
	#endregion

	#region Eliminate skill
	public void UpdatEliminateSkillDuration()
	{
		EliminateSkillManager manager = BaseSingleton<EliminateSkillManager>.GetInstance();
		_Data.CurrentSkillDuration = manager != null ? Mathf.Max(0f, manager.skillTimeLeft) : 0f;
	}

	public void UpdateEliminateSkillValue()
	{
		_Data.CurrentSkillTime = _Data.MaxSkillTime > 0f ? _Data.CurrentSkillDuration / _Data.MaxSkillTime : 0f;
		if (UiTimer.GetInstance() != null)
			UiTimer.GetInstance().SetEliminateTimerBar(_Data.CurrentSkillTime);
	}
	#endregion

	#region Fever
	void _StartFever()
	{
		// Fever starts at MaxDiamondTime only when the tower fever controller allows it; later
		// fever gains can exceed it, and UpdateFever's clamped bar then shows full.
		if (FSTower.TowerFeverController.canFever)
			_Data.CurrentFeverTime = _Data.MaxDiamondTime;
	}

	public void UpdateFever()
	{
		if (isPaused)
			return;
		_Data.CurrentFeverTime -= Time.deltaTime;
		if (UiTimer.GetInstance() != null)
		{
			UiTimer.GetInstance().SetTimerBar(Mathf.Clamp01(CurrentFeverTime / _Data.MaxDiamondTime));
			UiTimer.GetInstance().UpdateDragTimer(Mathf.Max(0f, CurrentFeverTime));
		}
	}

	public bool IsFeverEnd()
	{
		return CurrentFeverTime <= 0f;
	}
	#endregion
}
