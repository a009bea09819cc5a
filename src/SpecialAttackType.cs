/// <summary>
/// Three attack kinds, numbered 0 to 2 in declaration order, with NormalAttack as the default
/// value.
/// </summary>
public enum SpecialAttackType
{
	NormalAttack, ActiveSkillAttack, FeverSkillAttack,
}
