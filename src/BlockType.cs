// Fixed by the code: basic bricks 0..3, Bronze..Diamond 4..7, Heal..Cat 8..12 (13 brick types), None -1.
// Skill params from the server and Restore data carry the number. Sword, Spring, Heart and Aqua are older names.
public enum BlockType
{
	None = -1, Water, Fire, Wind, Thunder, Bronze, Silver, Gold, Diamond, Heal, Universal, Stone, Bomb,
	Cat, Count, Good, Bad, Special, Sword = Bronze, Spring = Cat, Heart = Heal, Aqua = Water,
}
