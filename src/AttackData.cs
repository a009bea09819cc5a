using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;

// One teammate's attack of a round. A merge attack is Atk x A x B x C: A the ratios of the merges that charged it (each with its mark
// bonus), B the combo and combo-chain bonus, C the leader, partner and eliminate-skill attack factors and the attack buffs (UpdateLeaderRatio). A skill,
// fever or follow-up attack carries one value: a ratio of Atk, a fixed damage or, for gravity, a share of the enemy's hp.
// The enemy takes it through the attribute matrix (GameUtils.PowerFactor), its skill's defence and its defence.
public class AttackData
{
	public AttackAmount AttackAmount;
	public AttributeType attackAttribute;
	public RacialType attackRace;
	public AttackType attackType;
	public List<floatProtected> attackValues = new List<floatProtected>();
	public floatProtected markBonus;
	public floatProtected ignoreDefenseHpCondition;

	private TeammateData _teammate;
	private SpecialAttackType _specialAttackType;
	private SkillMagnitudeType _magnitudeType;
	private floatProtected _leaderRatio;

	public AttackData()
	{
		ClearData();
	}

	public void ClearData()
	{
		AttackAmount = AttackAmount.None;
		attackAttribute = AttributeType.None;
		attackType = AttackType.Normal;
		attackValues.Clear();
		markBonus = 1f;
		ignoreDefenseHpCondition = 0f;
		_teammate = null;
		_specialAttackType = SpecialAttackType.NormalAttack;
		_magnitudeType = SkillMagnitudeType.Ratio;
		_leaderRatio = 1f;
	}

	#region Assign
	public void AssignAttack(TeammateData teammate, AttackAmount attackAmount, float ratio)
	{
		_teammate = teammate;
		_specialAttackType = SpecialAttackType.NormalAttack;
		attackValues.Add(ratio * markBonus);
		if (attackAmount > AttackAmount)
			AttackAmount = attackAmount;
	}

	public void AssignActiveSkillAttack(TeammateData teammate, AttackAmount attackAmount, SkillMagnitudeType skillType, float value)
	{
		_AssignSpecial(teammate, attackAmount, SpecialAttackType.ActiveSkillAttack, skillType, value);
	}

	public void AssignFeverSkillAttack(TeammateData teammate, AttackAmount attackAmount, float ratio)
	{
		_AssignSpecial(teammate, attackAmount, SpecialAttackType.FeverSkillAttack, SkillMagnitudeType.Ratio, ratio);
	}

	public void AssignFeverSkillAttack(TeammateData teammate, AttackAmount attackAmount, int damage)
	{
		_AssignSpecial(teammate, attackAmount, SpecialAttackType.FeverSkillAttack, SkillMagnitudeType.Fixed, damage);
	}

	// A follow-up strikes with the fever effects (AttackController.DoFollowUpAttackAnimation).
	public void AssignFollowUpAttack(TeammateData teammate, AttackAmount attackAmount, float ratio)
	{
		_AssignSpecial(teammate, attackAmount, SpecialAttackType.FeverSkillAttack, SkillMagnitudeType.Ratio, ratio);
	}

	void _AssignSpecial(TeammateData teammate, AttackAmount attackAmount, SpecialAttackType specialType, SkillMagnitudeType magnitudeType, float value)
	{
		_teammate = teammate;
		_specialAttackType = specialType;
		_magnitudeType = magnitudeType;
		attackValues.Clear();
		attackValues.Add(value);
		AttackAmount = attackAmount;
	}

	public void UpdateLeaderRatio()
	{
		if (_teammate == null)
			return;
		int idx = _teammate.TeamIndex;
		BattleController battle = BaseSingleton<BattleController>.GetInstance();
		EliminateSkillManager eliminate = BaseSingleton<EliminateSkillManager>.GetInstance();
		_leaderRatio = GlobalStatus.GetCharPowerFactorFromLeader(idx) * GlobalStatus.GetCharPowerFactorFromPartner(idx, battle != null && battle.IsInFeverMode)
			* (1f + (eliminate != null ? eliminate.GetAttackBuff(attackAttribute, attackRace) : 0f) / 100f)
			* BaseSingleton<PlayerBuffManager>.GetInstance().GetAttackBuffFactor(_teammate);
	}
	#endregion

	#region Ratio
	public float GetAttackRatio()
	{
		float ratio = 0f;
		for (int i = 0; i < attackValues.Count; i++)
			ratio += attackValues[i];
		return ratio;
	}

	public float GetB()
	{
		AddressProtected data = AddressProtectedManager.GetInstance().GetData();
		return 1f + CombatCalculation.CalculateComboAndChainRatio(data.ComboCount, data.MaxComboChainCount)
			+ CombatCalculation.GetLeaderSkillComboBonus() * Mathf.Max(0, data.ComboCount - 1);
	}

	public float GetC()
	{
		return _leaderRatio;
	}

	public float GetAttackRatioAfterCombo()
	{
		return GetAttackRatio() * GetB() * GetC();
	}

	public int GetAttackDamageAfterCombo()
	{
		return _teammate == null ? 0 : GameMaths.RoundUp(_Atk(_teammate) * GetAttackRatioAfterCombo());
	}

	// The damage of a skill, fever or follow-up attack before the enemy; a gravity attack has none of its own (the share of the
	// target's hp it takes is in GetFinalAttackDamageSpecialAttack), and hpRatio, the target's hp ratio, is not used by the others.
	public float GetAttackDamage(float hpRatio = 1f)
	{
		float value = GetAttackRatio();
		if (_IsGravity())
			return 0f;
		if (_magnitudeType == SkillMagnitudeType.Fixed || attackType == AttackType.Fixed || _teammate == null)
			return value;
		return _Atk(_teammate) * value;
	}
	#endregion

	#region Final damage
	public int GetFinalAttackDamage(TeammateData teammate, BattleEnemy enemy)
	{
		return _DamageToEnemy(GameMaths.RoundUp(_Atk(teammate) * GetAttackRatioAfterCombo()), enemy);
	}

	public int GetFinalAttackDamageSpecialAttack(BattleEnemy enemy)
	{
		if (_IsGravity())
			return _DamageToEnemy(GameMaths.RoundUp(enemy.Hp * GetAttackRatio()), enemy);
		return _DamageToEnemy(GameMaths.RoundUp(GetAttackDamage()), enemy);
	}

	// The teammate's attack with its fixed self boost (PlayerBuffManager).
	static float _Atk(TeammateData teammate)
	{
		return teammate.Atk + BaseSingleton<PlayerBuffManager>.GetInstance().GetFixedAttackSelfBuffFactor(teammate.TeamIndex);
	}

	bool _IsGravity()
	{
		return attackType == AttackType.Gravity || _magnitudeType == SkillMagnitudeType.Gravity;
	}

	// Attribute matrix, then the enemy skill's defence (which may block or absorb), then the enemy's defence (at least 1 is dealt).
	// Fixed and gravity damage skip the matrix and the defence; a follow-up skips the defence on an enemy under its hp condition.
	int _DamageToEnemy(int damage, BattleEnemy enemy)
	{
		bool isPure = attackType == AttackType.Fixed || _IsGravity();
		if (!isPure && attackType != AttackType.IgnoreAttribute && attackAttribute <= AttributeType.Nihility)
			damage = GameMaths.RoundUp(damage * GameUtils.PowerFactor(attackAttribute, enemy.Attribute));
		if (enemy.skill != null)
			damage = enemy.skill.OnEnemyDefense(_teammate != null ? _teammate.TeamIndex : -1, attackAttribute, AttackAmount, damage, _specialAttackType, attackType);
		bool ignoreDefense = isPure || (ignoreDefenseHpCondition > 0f && enemy.Hp <= enemy.MaxHp * ignoreDefenseHpCondition);
		if (damage > 0 && !ignoreDefense)
			damage = Mathf.Max(1, damage - GameMaths.RoundUp(enemy.Def * BaseSingleton<EnemyBuffManager>.GetInstance().GetGuardBuffFactor(enemy.PositionIndex)));
		return damage;
	}
	#endregion
}
