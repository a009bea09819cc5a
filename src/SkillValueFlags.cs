/// <summary>
/// Sixteen single-bit flags, Param1 as bit 0 through Param16 as bit 15, combinable with |.
/// </summary>
[System.Flags]
public enum SkillValueFlags
{
	Param1 = 1 << 0, Param2 = 1 << 1, Param3 = 1 << 2, Param4 = 1 << 3, Param5 = 1 << 4,
	Param6 = 1 << 5, Param7 = 1 << 6, Param8 = 1 << 7, Param9 = 1 << 8, Param10 = 1 << 9,
	Param11 = 1 << 10, Param12 = 1 << 11, Param13 = 1 << 12, Param14 = 1 << 13, Param15 = 1 << 14,
	Param16 = 1 << 15,
}
