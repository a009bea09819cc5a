// The server sends the number; 0 skips no brick.
public enum StageBrickType
{
	NoWater = 1, NoFire, NoWind, NoThunder, NoHeart, NoSpecial,
}
