/// <summary>
/// Carries one hit's target, damage numbers and type to AttackEffectManager and the battle GUI.
/// </summary>
public class AttackEffectInfo
{
	public int charIdx; // 6: the hp icon, -1: an enemy
	public int monsterIdx;
	public int monsterHp;
	public int monsterMaxHp;
	public int charDamage;
	public int realDamage;
	public float uiDamage;
	public AttributeType attribute;
	public AttackType attackType;
	public AttackAmount attackAmount;
	public MonsterSize monsterSize;
	public SpecialAttackType specialAttackType;
}
