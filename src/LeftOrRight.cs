// Stored in Restore data as a number.
[System.Flags]
public enum LeftOrRight
{
	Left = 1, Right = 2, Both = Left | Right,
}
