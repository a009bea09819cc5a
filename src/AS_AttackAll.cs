/*
 * Deals a multi-target active-skill attack that can charge a cost in board blocks and heal by a
 * share of the damage dealt. CanCast checks the block cost, and OnSuccess pays it before running
 * the attack. _MultiAttack totals the damage from the attack order and carries that total into the
 * completion callback, where _MultiAttackEnd applies the heal.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;
using System.Collections.Generic;

public class AS_AttackAll : BaseActiveSkill
{
	private SkillMagnitudeType _type;
	private ProtectedTypes.floatProtected _attackDamage;
	private ProtectedTypes.floatProtected _attackRatioMax;
	private AttributeType _attribute;
	private AttackType _attackType;
	private ProtectedTypes.floatProtected _healRatio;
	private BlockType _consumeBrickType;
	private ProtectedTypes.intProtected _consumeAmount;
	
	
	public AS_AttackAll(SkillMagnitudeType type, float attackDamage, AttributeType attribute = AttributeType.None, AttackType attackType = AttackType.Normal, float healRatio = 0, BlockType consumeBrickType = BlockType.None, int consumeAmount = 0)
	{
		_type = type;
		_attackDamage = attackDamage;
		_attribute = attribute;
		_attackType = attackType;
		_healRatio = healRatio;
		_consumeBrickType = consumeBrickType;
		_consumeAmount = consumeAmount;
	}
	public override bool CanCast()
	{
		if(_consumeBrickType != BlockType.None)
		{
			// A consume amount of -1 means "spend every block of this type", so the check only
			// asks for one such block to be present.
			if((int)_consumeAmount == -1)
			{
				return _ContainsBlocks(_consumeBrickType, 1);
			}
			return _ContainsBlocks(_consumeBrickType, (int)_consumeAmount);
		}
		return true;
	}
	protected override void OnSuccess()
	{
		// The cost is paid before the attack runs, using the same -1 rule: -1 removes all blocks
		// of the type rather than a fixed count.
		if(_consumeBrickType != BlockType.None)
		{
			if((int)_consumeAmount == -1)
			{
				_ConsumeAllBlocks(_consumeBrickType);
			}
			else
			{
				_ConsumeBlocks(_consumeBrickType, (int)_consumeAmount);
			}
		}
		_MultiAttack(owner);
		base.OnSuccess();
	}
	
	
	
	protected void _MultiAttack(TeammateData teammate)
	{
		// The attack has to be assigned first, because ActiveSkillAttackOrder reads back the
		// damage entries that this assignment produced for the teammate.
		BaseSingleton<AttackController>.GetInstance().AssignActiveSkillAttack(teammate, _attribute, AttackAmount.Multitude, _attackType, _type, _attackDamage);
		List<DamageIndex> dmgIndex = BaseSingleton<AttackController>.GetInstance().ActiveSkillAttackOrder(teammate);
		List<TeammateData> components = new List<TeammateData>();
		int totalDamage = 0;
		
		for(int i = 0; i < dmgIndex.Count; ++i)
		{
			totalDamage += (int)dmgIndex[i].realDamage;
			// Each entry is stamped as a multi-target hit with this skill's attack type.
			// components gets one copy of the teammate per entry, so the two lists stay the same
			// length and aligned by index.
			dmgIndex[i].attackAmount = AttackAmount.Multitude;
			dmgIndex[i].attackType = _attackType;
			components.Add(teammate);
		}
		
		// The lambda captures totalDamage after the loop has finished summing it, so the heal runs
		// only once the attack completes, using the full total.
		BaseSingleton<AttackController>.GetInstance().ActiveSkillAttack(dmgIndex, components, 
		GameTools.CreateCallback(
		()=>
		{
			_MultiAttackEnd(totalDamage);
		}
		));
	}
	protected void _MultiAttackEnd(int damage)
	{
		// When _healRatio is zero or less, both the heal and StartBattleCalculation are skipped.
		// For example, 1000 damage at a ratio of 0.5 passes 500 to RoundUp.
		if(_healRatio > 0)
		{
			int healHp = GameMaths.RoundUp(damage * _healRatio);
			BaseSingleton<AttackController>.GetInstance().RestoreHpSkill(healHp);
			BaseSingleton<AttackController>.GetInstance().StartBattleCalculation();
		}
	}
}
