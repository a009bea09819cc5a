// Leader is 0 (skills test teamMemberType == 0); saved teams store the number.
public enum TeamMemberType
{
	Leader, Normal, Ally, FullPlayerLeader, LEADER = Leader, TEAMMATE = Normal,
}
