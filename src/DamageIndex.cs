/*
 * Records one hit's position index, attribute, attack amount and attack type, plus its damage
 * values. charDamage is passed through GameMaths.RoundUp, both damage values are kept in protected
 * ints, and uiDamage starts at 1.
 */
using AntiCheatTools.ProtectedTypes;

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
