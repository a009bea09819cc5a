/*
 * Collects one teammate's attack and turns it into damage against an enemy. Normal attacks append
 * ratios to attackValues, while the special assign methods replace them with a single value.
 * UpdateLeaderRatio must run before the combo getters, so that GetC reflects leader, partner,
 * eliminate and player buffs. Final damage goes through _DamageToEnemy, which applies the
 * attribute factor, the enemy skill hook and defense, in that order. ClearData resets the instance
 * for reuse.
 */
using System.Collections.Generic;
using AntiCheatTools.ProtectedTypes;
using UnityEngine;

public class AttackData
{
	public AttackAmount AttackAmount;
	public AttributeType attackAttribute;
	public RacialType attackRace;
	public AttackType attackType;
	public List<floatProtected> attackValues = new List<floatProtected>();
	public floatProtected markBonus;
	public floatProtected ignoreDefenseHpCondition;

	/// <summary>
	/// When this stays null, GetAttackDamageAfterCombo returns 0, UpdateLeaderRatio does nothing,
	/// and the enemy skill hook receives index -1.
	/// </summary>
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
		// A multiplier applied only to normal-attack ratios, at the moment they are added.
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
		// Multiplied when the ratio is stored, so a later change to markBonus leaves stored ratios
		// unchanged.
		attackValues.Add(ratio * markBonus);
		// Keeps the widest AttackAmount seen across hits: Single then Multitude leaves Multitude.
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

	public void AssignFollowUpAttack(TeammateData teammate, AttackAmount attackAmount, float ratio)
	{
		_AssignSpecial(teammate, attackAmount, SpecialAttackType.FeverSkillAttack, SkillMagnitudeType.Ratio, ratio);
	}

	void _AssignSpecial(TeammateData teammate, AttackAmount attackAmount, SpecialAttackType specialType, SkillMagnitudeType magnitudeType, float value)
	{
		_teammate = teammate;
		_specialAttackType = specialType;
		_magnitudeType = magnitudeType;
		// Special attacks discard earlier values and set AttackAmount outright, even to a smaller
		// value.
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
		// Example: leader 2, partner 1.5, eliminate buff 20 (giving 1.2) and player factor 1 give
		// 3.6. A missing eliminate manager counts as a buff of 0.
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
		// Max(0, ...) gives the leader bonus only for combos past the first; a bonus of 0.1 at
		// combo 4 adds 0.3.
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

	public float GetAttackDamage(float hpRatio = 1f)
	{
		float value = GetAttackRatio();
		// Gravity returns 0 here; its damage comes from enemy HP in
		// GetFinalAttackDamageSpecialAttack.
		if (_IsGravity())
			return 0f;
		// For fixed magnitude, a fixed attack type or no teammate, the stored value is already the
		// damage.
		if (_magnitudeType == SkillMagnitudeType.Fixed || attackType == AttackType.Fixed || _teammate == null)
			return value;
		return _Atk(_teammate) * value;
	}
	#endregion

	#region Final damage
	public int GetFinalAttackDamage(TeammateData teammate, BattleEnemy enemy)
	{
		// Uses the given teammate's attack stat, while _DamageToEnemy still passes the stored
		// _teammate's index to the enemy skill.
		return _DamageToEnemy(GameMaths.RoundUp(_Atk(teammate) * GetAttackRatioAfterCombo()), enemy);
	}

	public int GetFinalAttackDamageSpecialAttack(BattleEnemy enemy)
	{
		if (_IsGravity())
			return _DamageToEnemy(GameMaths.RoundUp(enemy.Hp * GetAttackRatio()), enemy);
		return _DamageToEnemy(GameMaths.RoundUp(GetAttackDamage()), enemy);
	}

	static float _Atk(TeammateData teammate)
	{
		// The fixed self buff is added to base attack, not multiplied: 500 Atk with a buff of 50
		// gives 550.
		return teammate.Atk + BaseSingleton<PlayerBuffManager>.GetInstance().GetFixedAttackSelfBuffFactor(teammate.TeamIndex);
	}

	bool _IsGravity()
	{
		return attackType == AttackType.Gravity || _magnitudeType == SkillMagnitudeType.Gravity;
	}

	int _DamageToEnemy(int damage, BattleEnemy enemy)
	{
		bool isPure = attackType == AttackType.Fixed || _IsGravity();
		if (!isPure && attackType != AttackType.IgnoreAttribute && attackAttribute <= AttributeType.Nihility)
			damage = GameMaths.RoundUp(damage * GameUtils.PowerFactor(attackAttribute, enemy.Attribute));
		if (enemy.skill != null)
			damage = enemy.skill.OnEnemyDefense(_teammate != null ? _teammate.TeamIndex : -1, attackAttribute, AttackAmount, damage, _specialAttackType, attackType);
		// ignoreDefenseHpCondition is a share of max HP: 0.3 with MaxHp 10000 ignores defense once
		// HP is at or below 3000; 0 turns this off.
		bool ignoreDefense = isPure || (ignoreDefenseHpCondition > 0f && enemy.Hp <= enemy.MaxHp * ignoreDefenseHpCondition);
		// Defense, scaled by the guard buff, never lowers positive damage below 1: 100 against 150
		// gives 1. Damage of zero or less passes through unchanged.
		if (damage > 0 && !ignoreDefense)
			damage = Mathf.Max(1, damage - GameMaths.RoundUp(enemy.Def * BaseSingleton<EnemyBuffManager>.GetInstance().GetGuardBuffFactor(enemy.PositionIndex)));
		return damage;
	}
	#endregion
}
