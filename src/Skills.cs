/*
 * Fever skills: each class hooks the round and fever lifecycle of BaseSkill to apply one effect
 * when a fever ends or when the fever skill fires. The base class keeps isSkillActive false from
 * each round start until a fever starts. At each fever end it sets buffDuration to a round count
 * chosen by the tower's fever buff type, and the OnEndFever overrides call the base first so that
 * value is in place. Skills that add a player buff do so for target -1 with BuffTime.Round after
 * AnimationTime.BuffDelay, while the attack skills scale their damage by buffDuration.
 */
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;

/// <summary>
/// Shared state for fever skills: buffDuration holds the round count set at the most recent fever
/// end and stays at 0 before the first one.
/// </summary>
public class BaseFeverSkill : BaseSkill
{
	public TeammateData owner;

	public FeverSkillManager manager;

	public float buffDuration;

	public bool isSkillActive;

	/// <summary>
	/// iconId is passed to every AddBuff call below as the buff's icon.
	/// </summary>
	public int iconId;

	/// <summary>
	/// defenseBuff is raised by FS_DefenseUp on tower merges and clamped to that skill's maximum.
	/// </summary>
	public float defenseBuff;

	/// <summary>
	/// Sums a value for each upgraded tower block not marked for destruction: Bronze 3, Silver 6,
	/// Gold 9, Diamond 12, other types 0. The total is clamped to 10..36, so one Bronze block gives
	/// 3 then 10, two Gold and one Diamond give 30, and four Diamond give 48 then 36.
	/// </summary>
	private int _GetFeverBuffDurationOld()
	{
		int num = 0;
		for (int i = 0; i < BaseSingleton<FSTower.FSTowerController>.GetInstance().towerBlocks.Count; i++)
		{
			if (FSTower.FSTowerSettings.IsUpgradedBlock(BaseSingleton<FSTower.FSTowerController>.GetInstance().towerBlocks[i]) && !BaseSingleton<FSTower.FSTowerController>.GetInstance().towerBlocks[i].needDestroy)
			{
				switch (BaseSingleton<FSTower.FSTowerController>.GetInstance().towerBlocks[i].property.type)
				{
				case BlockType.Bronze:
					num += 3;
					break;
				case BlockType.Silver:
					num += 6;
					break;
				case BlockType.Gold:
					num += 9;
					break;
				case BlockType.Diamond:
					num += 12;
					break;
				}
			}
		}
		num = Mathf.Max(10, Mathf.Min(num, 36));
		return num;
	}

	/// <summary>
	/// Maps the tower's fever buff type to a number of rounds: 0 gives 3, 1 gives 2, and any other
	/// value gives 0, which leaves buffDuration at 0.
	/// </summary>
	private int _GetFeverBuffRound()
	{
		switch (FSTower.TowerFeverController.FeverBuffType)
		{
		case 0:
			return 3;
		case 1:
			return 2;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Clearing the flag each round means the OnStartFeverSkill overrides act only once a fever has
	/// started in the current round.
	/// </summary>
	public override void OnStartRound()
	{
		base.OnStartRound();
		isSkillActive = false;
	}

	public override void OnStartFever()
	{
		base.OnStartFever();
		isSkillActive = true;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		// Set here before any subclass code runs, because each OnEndFever override calls the base
		// first and then reads buffDuration.
		buffDuration = _GetFeverBuffRound();
	}
}

public class FS_AttackAll : BaseFeverSkill
{
	private AttributeType _attribute;

	private floatProtected _damage;

	public FS_AttackAll(AttributeType attribute, int damage)
	{
		_attribute = attribute;
		_damage = damage;
	}

	/// <summary>
	/// Attacks as teammate 0 with AttackAmount.Multitude; with damage 5 and buffDuration 3 the hit
	/// is RoundUp(15) = 15. Nothing fires before the first fever end or when the fever buff type
	/// gave 0 rounds.
	/// </summary>
	public override void OnStartFeverSkill()
	{
		if (isSkillActive && buffDuration > 0f)
		{
			TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(0);
			BaseSingleton<AttackController>.GetInstance().AssignFeverSkillAttack(teammate, _attribute, AttackAmount.Multitude, AttackType.Normal, GameMaths.RoundUp((float)_damage * buffDuration));
		}
		base.OnStartFeverSkill();
	}
}

public class FS_AttackBoostByAttribute : BaseFeverSkill
{
	private List<AttributeType> _attribute;

	private floatProtected _factor;

	private floatProtected _duration;

	private BuffTime _buffTime;

	public FS_AttackBoostByAttribute(List<AttributeType> attribute, float factor, float duration, BuffTime buffTime)
	{
		_attribute = attribute;
		_factor = factor;
		_duration = duration;
		_buffTime = buffTime;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		// Attributes are boxed into the buff's parameter list; a null attribute list yields an
		// empty parameter list.
		List<object> parameterList = new List<object>();
		if (_attribute != null)
		{
			for (int i = 0; i < _attribute.Count; i++)
			{
				parameterList.Add(_attribute[i]);
			}
		}
		// The buff is added after AnimationTime.BuffDelay, and the delegate reads buffDuration and
		// iconId when it runs, not when it is scheduled.
		GameTools.DoAction(delegate
		{
			BaseSingleton<PlayerBuffManager>.GetInstance().AddBuff(-1, iconId, BuffState.AttackEnhance, BuffType.AttackEnhance, _factor, buffDuration, BuffTime.Round, string.Empty, false, parameterList);
		}, AnimationTime.BuffDelay);
	}
}

public class FS_AttackBoostByRace : BaseFeverSkill
{
	private List<RacialType> _race;

	private floatProtected _factor;

	private floatProtected _duration;

	private BuffTime _buffTime;

	public FS_AttackBoostByRace(List<RacialType> race, float factor, float duration, BuffTime buffTime)
	{
		_race = race;
		_factor = factor;
		_duration = duration;
		_buffTime = buffTime;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		// Works like the attribute boost, but the parameters are race values.
		List<object> parameterList = new List<object>();
		if (_race != null)
		{
			for (int i = 0; i < _race.Count; i++)
			{
				parameterList.Add(_race[i]);
			}
		}
		GameTools.DoAction(delegate
		{
			BaseSingleton<PlayerBuffManager>.GetInstance().AddBuff(-1, iconId, BuffState.AttackEnhance, BuffType.AttackEnhance, _factor, buffDuration, BuffTime.Round, string.Empty, false, parameterList);
		}, AnimationTime.BuffDelay);
	}
}

public class FS_BoostAll : BaseFeverSkill
{
	private floatProtected _factor;

	private floatProtected _duration;

	private BuffTime _buffTime;

	public FS_BoostAll(float factor, float duration, BuffTime buffTime)
	{
		_factor = factor;
		_duration = duration;
		_buffTime = buffTime;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		GameTools.DoAction(delegate
		{
			// Order matters: the max HP is recorded before the parameter buff is added, and
			// current HP is updated only after the buff is in place.
			BaseSingleton<TeamController>.GetInstance().SetOldMaxHp();
			BaseSingleton<PlayerBuffManager>.GetInstance().AddBuff(-1, iconId, BuffState.FeverBuffParameterEnhance, BuffType.FeverBuffParameterEnhance, _factor, buffDuration, BuffTime.Round);
			BaseSingleton<TeamController>.GetInstance().BuffCurrentHp();
		}, AnimationTime.BuffDelay);
	}
}

public class FS_ComboChainDurationIncrease : BaseFeverSkill
{
	private floatProtected _increase;

	private floatProtected _duration;

	private BuffTime _buffTime;

	public FS_ComboChainDurationIncrease(float increase, float duration, BuffTime buffTime)
	{
		_increase = increase;
		_duration = duration;
		_buffTime = buffTime;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		GameTools.DoAction(delegate
		{
			BaseSingleton<PlayerBuffManager>.GetInstance().AddBuff(-1, iconId, BuffState.ComboChainDurationIncrease, BuffType.ComboChainDurationIncrease, _increase, buffDuration, BuffTime.Round);
		}, AnimationTime.BuffDelay);
	}
}

public class FS_DefenseUp : BaseFeverSkill
{
	private floatProtected _basicFactor;

	private floatProtected _maxFactor;

	private floatProtected _stepFactor;

	private floatProtected _duration;

	private BuffTime _buffTime;

	public FS_DefenseUp(float basicFactor, float maxFactor, float stepFactor, float duration, BuffTime buffTime)
	{
		_basicFactor = basicFactor;
		_maxFactor = maxFactor;
		_stepFactor = stepFactor;
		_duration = duration;
		_buffTime = buffTime;
		// Subscribes to the singleton tower controller. OnExit must run to remove the handler;
		// otherwise the controller keeps a reference to the skill and keeps calling it.
		BaseSingleton<FSTower.FSTowerController>.GetInstance().MergeFinishEvent += _MergeFinish;
	}

	public override void OnExit()
	{
		BaseSingleton<FSTower.FSTowerController>.GetInstance().MergeFinishEvent -= _MergeFinish;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		GameTools.DoAction(delegate
		{
			// The defense buff starts at the basic factor, and tower merges then raise defenseBuff
			// while the buff is held.
			BaseSingleton<PlayerBuffManager>.GetInstance().AddBuff(-1, iconId, BuffState.DefenseUp, BuffType.DefenseUp, _basicFactor, buffDuration, BuffTime.Round);
		}, AnimationTime.BuffDelay);
	}

	private void _AddDefenseBuff()
	{
		// With step 0.05 and max 0.2, a value of 0.18 becomes 0.23 and is clamped to 0.2; the
		// lower bound 0 only matters for a negative step.
		defenseBuff += _stepFactor;
		defenseBuff = Mathf.Clamp(defenseBuff, 0f, _maxFactor);
	}

	private void _MergeFinish(object sender, FSTower.MergeFinishEventArgs e)
	{
		// A probe buff used only for the lookup: ContainBuff checks whether the player (-1) holds
		// a fever DefenseUp buff, and the merge counts only then.
		BaseBuff buff = new BaseBuff
		{
			buffType = BuffType.DefenseUp,
			isFeverBuff = true
		};
		if (BaseSingleton<PlayerBuffManager>.GetInstance().ContainBuff(-1, buff))
		{
			_AddDefenseBuff();
		}
	}
}

public class FS_Delay : BaseFeverSkill
{
	public FS_Delay()
	{
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		// The delay in cooldown turns is buffDuration divided by 10 and truncated, with a floor of
		// 1: 3 rounds gives 0 then 1, and 25 gives 2.
		int num = Mathf.Max(1, (int)(buffDuration / 10f));
		foreach (BattleEnemy value in BaseSingleton<BattleEnemyController>.GetInstance().waveEnemyDic.Values)
		{
			// Null slots in the wave dictionary are skipped, and each enemy's new cooldown is
			// pushed to the GUI.
			if (value != null)
			{
				value.currentCd += num;
				BaseSingleton<Battle2DGui>.GetInstance().UpdateEnemyCd(value.PositionIndex, value.currentCd);
			}
		}
	}
}

public class FS_FixedDamage : BaseFeverSkill
{
	private floatProtected _damage;

	private intProtected _fixedDamage;

	public FS_FixedDamage(int damage, int fixedDamage)
	{
		_damage = damage;
		_fixedDamage = fixedDamage;
	}

	public override void OnStartRound()
	{
		base.OnStartRound();
		// containBuff on the shared manager is reset at each round start.
		manager.containBuff = false;
	}

	public override void OnStartFeverSkill()
	{
		if (isSkillActive)
		{
			int num;
			// During a tower fever, damage scales with buffDuration, so 4 × 3 gives 12; outside a
			// fever the fixed amount is used as is.
			if (FSTower.TowerFeverController.hasFever)
			{
				num = GameMaths.RoundUp((float)_damage * buffDuration);
			}
			else
			{
				num = GameMaths.RoundUp((int)_fixedDamage);
			}
			TeammateData teammate = BaseSingleton<TeamController>.GetInstance().GetTeammate(0);
			// A Fixed-type attack with no attribute and AttackAmount.Multitude, sent as teammate
			// 0.
			BaseSingleton<AttackController>.GetInstance().AssignFeverSkillAttack(teammate, AttributeType.None, AttackAmount.Multitude, AttackType.Fixed, num);
		}
		base.OnStartFeverSkill();
	}
}

public class FS_Heal : BaseFeverSkill
{
	private intProtected _amountFactor;

	private intProtected _fixedAmount;

	public FS_Heal(int amountFactor, int fixedAmount)
	{
		_amountFactor = amountFactor;
		_fixedAmount = fixedAmount;
	}

	public override void OnStartRound()
	{
		base.OnStartRound();
		manager.containBuff = false;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		// The heal is the fixed amount rounded up, handed to the team controller as an auto heal
		// at fever end.
		int autoHeal = GameMaths.RoundUp((int)_fixedAmount);
		BaseSingleton<TeamController>.GetInstance().AssignAutoHeal(autoHeal);
	}
}

/// <summary>
/// Has no overrides, so it only runs the base lifecycle: the active flag and buffDuration still
/// change, but no effect is applied.
/// </summary>
public class FS_NoSkill : BaseFeverSkill
{
	public FS_NoSkill()
	{
	}
}

public class FS_RecoveryEnhance : BaseFeverSkill
{
	private floatProtected _factor;

	private floatProtected _duration;

	private BuffTime _buffTime;

	public FS_RecoveryEnhance(float factor, float duration, BuffTime buffTime)
	{
		_factor = factor;
		_duration = duration;
		_buffTime = buffTime;
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		GameTools.DoAction(delegate
		{
			BaseSingleton<PlayerBuffManager>.GetInstance().AddBuff(-1, iconId, BuffState.RecoveryEnhance, BuffType.RecoveryEnhance, _factor, buffDuration, BuffTime.Round);
		}, AnimationTime.BuffDelay);
	}
}

public class FS_ReduceCd : BaseFeverSkill
{
	public FS_ReduceCd()
	{
	}

	public override void OnEndFever()
	{
		base.OnEndFever();
		// buffDuration is truncated to an int before it is passed; the other arguments are
		// literals.
		BaseSingleton<TeamController>.GetInstance().ReduceTeammateCd(null, 6, (int)buffDuration);
	}
}
