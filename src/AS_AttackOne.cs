/*
 * Active skill that makes the casting teammate deal a single-target attack, with an optional team
 * HP cost before it and a heal after it. _SingleAttack hands the damage settings to the
 * AttackController and reads back the resulting DamageIndex list. It sums that list's realDamage
 * and plays the attack. The completion callback captures the total and passes it to
 * _SingleAttackEnd, so the heal, which scales with the damage, happens only once the attack has
 * finished.
 */
using System.Collections.Generic;
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class AS_AttackOne : BaseActiveSkill
{
	private SkillMagnitudeType _type;
	private ProtectedTypes.floatProtected _attackDamage;
	private AttributeType _attribute;
	private AttackType _attackType;
	private ProtectedTypes.floatProtected _healRatio;
	private ProtectedTypes.floatProtected _kamikazeRatio;

	public AS_AttackOne(SkillMagnitudeType type, float attackDamage, AttributeType attribute = AttributeType.None, AttackType attackType = AttackType.Normal, float healRatio = 0, float kamikazeRatio = 0)
	{
		this._type = type;
		this._attackDamage = (ProtectedTypes.floatProtected)attackDamage;
		this._attribute = attribute;
		this._attackType = attackType;
		this._healRatio = (ProtectedTypes.floatProtected)healRatio;
		this._kamikazeRatio = (ProtectedTypes.floatProtected)kamikazeRatio;
	}

	protected override void OnSuccess()
	{
		this._SingleAttack(this.owner);
		base.OnSuccess();
	}

	protected void _SingleAttack(TeammateData teammate)
	{
		// Kamikaze cost is team HP times the ratio, rounded up: 1000 HP at 0.1 costs 100. It is
		// taken before the attack is assigned.
		if ((float)this._kamikazeRatio > 0f)
		{
			BaseSingleton<TeamController>.GetInstance().TeamDamage(GameMaths.RoundUp(BaseSingleton<TeamController>.GetInstance().Hp * (float)this._kamikazeRatio));
			BaseSingleton<Battle2DGui>.GetInstance().PlayKamikazeEffect();
		}
		BaseSingleton<AttackController>.GetInstance().AssignActiveSkillAttack(teammate, this._attribute, AttackAmount.Single, this._attackType, this._type, (float)this._attackDamage);
		List<DamageIndex> list = BaseSingleton<AttackController>.GetInstance().ActiveSkillAttackOrder(teammate);
		List<TeammateData> list2 = new List<TeammateData>();
		int totalDamage = 0;
		// Each entry is stamped with Single and this skill's attack type. The teammate list gets
		// one copy of the attacker per entry, so both lists passed to ActiveSkillAttack have the
		// same length.
		for (int i = 0; i < list.Count; i++)
		{
			// realDamage is truncated to int before summing.
			totalDamage += (int)list[i].realDamage;
			list[i].attackAmount = AttackAmount.Single;
			list[i].attackType = this._attackType;
			list2.Add(teammate);
		}
		BaseSingleton<AttackController>.GetInstance().ActiveSkillAttack(list, list2, GameTools.CreateCallback(delegate
		{
			// totalDamage is captured by the closure, so the heal uses the sum computed before the
			// attack plays.
			this._SingleAttackEnd(totalDamage);
		}));
	}

	protected void _SingleAttackEnd(int damage)
	{
		if ((float)this._healRatio > 0f)
		{
			// The heal is the summed damage times the ratio, rounded up: 250 damage at 0.3 gives
			// 75. With a ratio of 0, nothing is restored.
			int restorePoint = GameMaths.RoundUp((float)damage * (float)this._healRatio);
			BaseSingleton<AttackController>.GetInstance().RestoreHpSkill(restorePoint);
			// Battle calculation is restarted only on the heal path.
			BaseSingleton<AttackController>.GetInstance().StartBattleCalculation();
		}
	}
}
