// The server sends the number.
public enum RacialType
{
	Human = 1, Dragon, God, Monster, Machine, Evolve, Upgrade, Special,
}
