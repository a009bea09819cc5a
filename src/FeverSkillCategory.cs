// The server sends the number.
public enum FeverSkillCategory
{
}
