// The filters fix the first race at 1; the server sends the number.
public enum RacialType
{
	Human = 1, Dragon, God, Monster, Machine, Evolve, Upgrade, Special,
}
