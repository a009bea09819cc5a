/// <summary>
/// Character state values, numbered implicitly zero to three in order.
/// </summary>
public enum CharState
{
	Bind, BindActiveSkill, SkillBind, NoAttack,
}
