// CardView steps through it as an int index.
public enum CardViewActiveSkillIndex
{
	FirstSkill, SecondSkill, ThirdSkill,
}
