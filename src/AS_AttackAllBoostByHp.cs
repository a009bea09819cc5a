/*
 * Deals a multi-target ratio attack whose multiplier grows as the team's Hp falls. The constructor
 * fixes the magnitude type to Ratio and the heal ratio to 0. _MultiAttack then computes the
 * multiplier from TeamController's current and maximum Hp, runs the attack order, and hands the
 * damage total to _MultiAttackEnd in the completion callback.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;
using System.Collections.Generic;

public class AS_AttackAllBoostByHp : BaseActiveSkill
{
	private SkillMagnitudeType _type;
	private ProtectedTypes.floatProtected _attackDamage;
	private ProtectedTypes.floatProtected _attackRatioMax;
	private AttributeType _attribute;
	private AttackType _attackType;
	private ProtectedTypes.floatProtected _healRatio;
	
	
	public AS_AttackAllBoostByHp(float attackRatio, float attackRatioMax, AttributeType attribute = AttributeType.None, AttackType attackType = AttackType.Normal)
	{
		_type = SkillMagnitudeType.Ratio;
		_attackDamage = (float)attackRatio;
		_attackRatioMax = (float)attackRatioMax;
		_attribute = attribute;
		_attackType = attackType;
		_healRatio = 0;
	}
	protected override void OnSuccess()
	{
		_MultiAttack(owner);
		base.OnSuccess();
	}
	
	
	
	
	protected void _MultiAttack(TeammateData teammate)
	{
		// The multiplier runs from _attackRatioMax at 1 Hp down to _attackDamage at full Hp. For
		// example, with a maximum of 5 and a base of 2, Hp 1 gives 5 − 0 × 3 = 5, and Hp equal to
		// TeamMaxHp gives 5 − 1 × 3 = 2.
		BaseSingleton<AttackController>.GetInstance().AssignActiveSkillAttack(teammate, _attribute, AttackAmount.Multitude, _attackType, _type, (float)_attackRatioMax - (BaseSingleton<TeamController>.GetInstance().Hp - 1) / (BaseSingleton<TeamController>.GetInstance().TeamMaxHp - 1) * ((float)_attackRatioMax - (float)_attackDamage));
		List<DamageIndex> dmgIndex = BaseSingleton<AttackController>.GetInstance().ActiveSkillAttackOrder(teammate);
		List<TeammateData> components = new List<TeammateData>();
		int totalDamage = 0;
		
		for(int i = 0; i < dmgIndex.Count; ++i)
		{
			totalDamage += (int)dmgIndex[i].realDamage;
			dmgIndex[i].attackAmount = AttackAmount.Multitude;
			dmgIndex[i].attackType = _attackType;
			components.Add(teammate);
		}
		
		BaseSingleton<AttackController>.GetInstance().ActiveSkillAttack(dmgIndex, components, 
		GameTools.CreateCallback(
		()=>
		{
			_MultiAttackEnd(totalDamage);
		}
		));
	}
	/// <summary>
	/// With _healRatio fixed at 0 by the constructor, healHp is 0. Unlike AS_AttackAll, this always
	/// goes on to start the battle calculation.
	/// </summary>
	protected void _MultiAttackEnd(int damage)
	{
		int healHp = GameMaths.RoundUp(damage * _healRatio);
		BaseSingleton<AttackController>.GetInstance().RestoreHpSkill(healHp);
		BaseSingleton<AttackController>.GetInstance().StartBattleCalculation();
	}
}
