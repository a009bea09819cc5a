// Skill params and Restore data carry the number.
public enum BlockType
{
	None = -1, Water, Fire, Wind, Thunder, Bronze, Silver, Gold, Diamond, Heal, Universal, Stone, Bomb,
	Cat, Count, Good, Bad, Special, Sword = Bronze, Spring = Cat, Heart = Heal, Aqua = Water,
}
