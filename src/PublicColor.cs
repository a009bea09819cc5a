/*
 * Shared, read-only colors and per-index color tables for UI and battle effects, built once as
 * static fields when the class is first used. Each attribute table has six entries, one per
 * attribute index, so an index must stay within 0..5; the tower block table has eight. readonly
 * fixes only the array references, not their elements: an assigned element is seen by every
 * reader.
 */
using UnityEngine;

// Per-attribute tables follow AttributeType.
public static class PublicColor
{
	public static readonly Color DefaultColor = Color.white;
	/// <summary>
	/// Opaque gray; CardIconDim below is darker, 0.35 against 0.5 per channel.
	/// </summary>
	public static readonly Color Dim = new Color(0.5f, 0.5f, 0.5f, 1f);
	public static readonly Color CardIconDim = new Color(0.35f, 0.35f, 0.35f, 1f);
	public static readonly Color levelYellow = new Color32(255, 230, 80, 255);
	/// <summary>
	/// Alpha 0.6 makes the flash translucent, unlike the other fixed colors here, which are opaque.
	/// </summary>
	public static readonly Color hitByEnemyFlashColor = new Color(1f, 0.2f, 0.2f, 0.6f);

	/// <summary>
	/// Color32 channels are bytes 0..255, while the Color tables below use floats 0..1, so 255 here
	/// matches 1f there.
	/// </summary>
	public static readonly Color32[] attributeColor =
	{
		new Color32(80, 170, 255, 255), new Color32(255, 90, 60, 255), new Color32(90, 220, 90, 255),
		new Color32(255, 220, 60, 255), new Color32(190, 110, 255, 255), new Color32(255, 255, 255, 255),
	};

	public static readonly Color32[] attributeDamageColor =
	{
		new Color32(120, 200, 255, 255), new Color32(255, 120, 90, 255), new Color32(140, 240, 120, 255),
		new Color32(255, 240, 110, 255), new Color32(210, 150, 255, 255), new Color32(255, 255, 255, 255),
	};

	/// <summary>
	/// The last entry is plain white, as in the Color32 tables above.
	/// </summary>
	public static readonly Color[] attributeMultitudeChargeColor =
	{
		new Color(0.3f, 0.65f, 1f), new Color(1f, 0.35f, 0.2f), new Color(0.35f, 0.9f, 0.35f),
		new Color(1f, 0.85f, 0.25f), new Color(0.75f, 0.45f, 1f), Color.white,
	};

	public static readonly Color[] attributeMultitudeChargeImpactColor =
	{
		new Color(0.6f, 0.85f, 1f), new Color(1f, 0.6f, 0.45f), new Color(0.6f, 1f, 0.6f),
		new Color(1f, 0.95f, 0.55f), new Color(0.88f, 0.7f, 1f), Color.white,
	};

	// 0: normal; 1: low HP (flashes towards white).
	public static readonly Color32[] hpBarColor = { new Color32(90, 230, 60, 255), new Color32(255, 60, 40, 255) };

	// 0: the ground at rest; 1 and 2: the two ends of its glow.
	public static readonly Color32[] towerGroundDefaultColor =
	{
		new Color32(60, 60, 80, 255), new Color32(90, 90, 130, 255), new Color32(150, 150, 210, 255),
	};

	// Indexed through FSTowerSettings.SPOT_LIGHT_COMBO_CHAIN_COLOR (0..2 as the combo chain grows).
	public static readonly Color32[] towerGroundSpotLightColor =
	{
		new Color32(255, 255, 255, 255), new Color32(255, 200, 80, 255), new Color32(255, 90, 60, 255),
	};

	// by BlockType; 7 for Diamond and every other brick
	public static readonly Color32[] towerBlockShineColor =
	{
		new Color32(80, 170, 255, 255), new Color32(255, 90, 60, 255), new Color32(90, 220, 90, 255),
		new Color32(255, 220, 60, 255), new Color32(205, 127, 50, 255), new Color32(220, 220, 230, 255),
		new Color32(255, 210, 0, 255), new Color32(255, 255, 255, 255),
	};

	/// <summary>
	/// Refers to the same array as towerBlockShineColor, not a copy, so both names always read
	/// identical entries.
	/// </summary>
	public static readonly Color32[] luckyDrawBrickShineColor = towerBlockShineColor;
}
