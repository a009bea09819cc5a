/// <summary>
/// Picks one of a card view's three active skill slots.
/// </summary>
public enum CardViewActiveSkillIndex
{
	FirstSkill, SecondSkill, ThirdSkill,
}
