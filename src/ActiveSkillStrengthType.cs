// Only cast from the server's number; no value is named in the code.
public enum ActiveSkillStrengthType
{
}
