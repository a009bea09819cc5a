using AntiCheatTools.ProtectedTypes;

// One hit of an attack: the enemy it lands on (its position index), the damage the attacker shows, the damage the enemy takes
// and, once AttackController.AdjustAttackDamageDisplay has run, the enemy's hp ratio left after the hit for the hp bar.
public class DamageIndex
{
	public int index;
	public float uiDamage;
	public intProtected charDamage;
	public intProtected realDamage;
	public AttributeType attribute;
	public AttackAmount attackAmount;
	public AttackType attackType;

	public DamageIndex(int index, float charDamage, int realDamage, int attribute, AttackAmount attackAmount = AttackAmount.Single, AttackType attackType = AttackType.Normal)
	{
		this.index = index;
		this.charDamage = GameMaths.RoundUp(charDamage);
		this.realDamage = realDamage;
		this.attribute = (AttributeType)attribute;
		this.attackAmount = attackAmount;
		this.attackType = attackType;
		this.uiDamage = 1f;
	}
}
