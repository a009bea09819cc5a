// Leader is 0 (skills test teamMemberType == 0, or FullPlayerLeader where others test 0); saved teams store the number.
public enum TeamMemberType
{
	Leader, Normal, Ally, FullPlayerLeader = Leader, LEADER = Leader, TEAMMATE = Normal,
}
