// Used as a child index (0..4).
public enum RARITY_LEVEL
{
	COMMON, RARE, HEROIC, EPIC, LEGENDARY,
}
