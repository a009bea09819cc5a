// Saved teams store the number.
public enum TeamMemberType
{
	Leader, Normal, Ally, FullPlayerLeader = Leader, LEADER = Leader, TEAMMATE = Normal,
}
