// The server sends the number.
public enum StageBrickType
{
	NoWater = 1, NoFire, NoWind, NoThunder, NoHeart, NoSpecial,
}
