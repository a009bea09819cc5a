/*
 * Builds a static table of color keyframes for block effects and hands out its rows by block type.
 * Awake fills 47 rows, each an array of ColorTimeTable entries pairing a time with an RGBA color,
 * so an instance must have woken before any getter is called, or table is still null. GetTable
 * maps eight block types to groups of five rows, GetTableSingleRemove maps three metals to pairs
 * after them, and GetTableEliminateSkill returns the last row. The getters hand back the stored
 * arrays, not copies, so editing an entry changes it for every later caller.
 */
using UnityEngine;

public class VCAlphaEffectCustomData : MonoBehaviour
{
	/// <summary>
	/// One keyframe pairing a time with a color. The channels are ints, not bytes, and nothing here
	/// clamps them; every value set in Awake lies between 0 and 255.
	/// </summary>
	public struct ColorTimeTable
	{
		public float time;
		public int r;
		public int g;
		public int b;
		public int a;

		/// <summary>
		/// Overwrites all five fields in place. Awake calls it directly on array elements such as
		/// table[0][0], which are variables, so the stored struct changes; calling it on a copy,
		/// such as a local assigned from the array, would leave the table untouched.
		/// </summary>
		public void SetTime(float time, int r, int g, int b, int a)
		{
			this.time = time;
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	/// <summary>
	/// ブロックのタイプごとのテーブルデータ
	/// </summary>
	public static ColorTimeTable[][] table;

	/// <summary>
	/// Rebuilds the whole table each time any instance wakes. Because the field is static, a second
	/// instance replaces every row array, and arrays a caller fetched before that keep the old
	/// contents rather than following the new ones.
	/// </summary>
	private void Awake()
	{

		// Row layout: 0 to 39 are eight groups of five for GetTable, with bases 0, 5, 10, 15, 20,
		// 25, 30 and 35 for Fire, Wind, Aqua, Thunder, Bronze, Silver, Gold and Diamond. Rows 40
		// to 45 are three pairs for GetTableSingleRemove, and 46 serves GetTableEliminateSkill.
		// Inserting or removing a row shifts every offset in those getters.
		table = new ColorTimeTable[47][];

		// Each new row starts with zeroed entries, and each entry is then set once. In every row
		// the first key is at time 0.0 and later times never decrease. In each of the first four
		// groups, the first row has four keys and the other four rows have five.
		table[0] = new ColorTimeTable[4];
		table[0][0].SetTime(0.0f, 255, 153, 166, 0);
		// Alpha rises from 0 to 255 by 0.05 and then stays at 255 to the last key, so this row
		// ends opaque instead of fading out.
		table[0][1].SetTime(0.05f, 255, 153, 166, 255);
		table[0][2].SetTime(1.0f, 255, 153, 166, 255);
		table[0][3].SetTime(1.0f, 255, 153, 166, 255);
		table[1] = new ColorTimeTable[5];
		table[1][0].SetTime(0.0f, 255, 140, 100, 0);
		table[1][1].SetTime(0.05f, 255, 140, 100, 255);
		table[1][2].SetTime(0.1f, 255, 140, 100, 190);
		table[1][3].SetTime(0.15f, 255, 140, 100, 65);
		table[1][4].SetTime(0.25f, 255, 140, 100, 0);
		table[2] = new ColorTimeTable[5];
		table[2][0].SetTime(0.0f, 255, 105, 85, 0);
		table[2][1].SetTime(0.1f, 255, 105, 85, 255);
		table[2][2].SetTime(0.2f, 255, 105, 85, 128);
		table[2][3].SetTime(0.4f, 255, 105, 85, 0);
		table[2][4].SetTime(1.1f, 255, 105, 85, 0);
		// Alpha stays 0 through the second key at 0.05, so the flash begins only at 0.1, drops to
		// 40 at 0.15 and is back to 0 by 0.5.
		table[3] = new ColorTimeTable[5];
		table[3][0].SetTime(0.0f, 255, 200, 150, 0);
		table[3][1].SetTime(0.05f, 255, 200, 150, 0);
		table[3][2].SetTime(0.1f, 255, 200, 150, 255);
		table[3][3].SetTime(0.15f, 255, 200, 150, 40);
		table[3][4].SetTime(0.5f, 255, 200, 150, 0);
		table[4] = new ColorTimeTable[5];
		table[4][0].SetTime(0.0f, 255, 105, 85, 0);
		table[4][1].SetTime(0.1f, 255, 105, 85, 127);
		table[4][2].SetTime(0.2f, 255, 105, 85, 78);
		table[4][3].SetTime(0.4f, 255, 105, 85, 0);
		table[4][4].SetTime(1.1f, 255, 105, 85, 0);
		table[5] = new ColorTimeTable[4];
		table[5][0].SetTime(0.0f, 153, 255, 166, 0);
		table[5][1].SetTime(0.05f, 153, 255, 166, 255);
		table[5][2].SetTime(1.0f, 153, 255, 166, 255);
		table[5][3].SetTime(1.1f, 153, 255, 166, 255);
		table[6] = new ColorTimeTable[5];
		table[6][0].SetTime(0.0f, 127, 255, 77, 0);
		table[6][1].SetTime(0.05f, 127, 255, 77, 255);
		table[6][2].SetTime(0.1f, 127, 255, 77, 190);
		table[6][3].SetTime(0.15f, 127, 255, 77, 65);
		table[6][4].SetTime(0.25f, 127, 255, 77, 0);
		table[7] = new ColorTimeTable[5];
		table[7][0].SetTime(0.0f, 127, 255, 100, 0);
		table[7][1].SetTime(0.1f, 127, 255, 100, 255);
		table[7][2].SetTime(0.2f, 127, 255, 100, 128);
		table[7][3].SetTime(0.4f, 127, 255, 100, 0);
		table[7][4].SetTime(1.1f, 127, 255, 100, 0);
		table[8] = new ColorTimeTable[5];
		table[8][0].SetTime(0.0f, 115, 255, 77, 0);
		table[8][1].SetTime(0.05f, 115, 255, 77, 0);
		table[8][2].SetTime(0.1f, 115, 255, 77, 255);
		table[8][3].SetTime(0.15f, 115, 255, 77, 40);
		table[8][4].SetTime(0.5f, 115, 255, 77, 0);
		table[9] = new ColorTimeTable[5];
		table[9][0].SetTime(0.0f, 25, 255, 100, 0);
		table[9][1].SetTime(0.1f, 25, 255, 100, 127);
		table[9][2].SetTime(0.2f, 25, 255, 100, 78);
		table[9][3].SetTime(0.4f, 25, 255, 100, 0);
		table[9][4].SetTime(1.1f, 25, 255, 100, 0);
		table[10] = new ColorTimeTable[4];
		table[10][0].SetTime(0.0f, 127, 204, 255, 0);
		table[10][1].SetTime(0.05f, 127, 204, 255, 255);
		table[10][2].SetTime(1.0f, 127, 204, 255, 255);
		table[10][3].SetTime(1.1f, 127, 204, 255, 255);
		table[11] = new ColorTimeTable[5];
		table[11][0].SetTime(0.0f, 127, 166, 255, 0);
		table[11][1].SetTime(0.05f, 127, 166, 255, 255);
		table[11][2].SetTime(0.1f, 127, 166, 255, 190);
		table[11][3].SetTime(0.15f, 127, 166, 255, 65);
		table[11][4].SetTime(0.25f, 127, 166, 255, 0);
		table[12] = new ColorTimeTable[5];
		table[12][0].SetTime(0.0f, 127, 180, 255, 0);
		table[12][1].SetTime(0.1f, 127, 180, 255, 255);
		table[12][2].SetTime(0.2f, 127, 180, 255, 128);
		table[12][3].SetTime(0.4f, 127, 180, 255, 0);
		table[12][4].SetTime(1.1f, 127, 180, 255, 0);
		table[13] = new ColorTimeTable[5];
		table[13][0].SetTime(0.0f, 127, 166, 255, 0);
		table[13][1].SetTime(0.05f, 127, 166, 255, 0);
		table[13][2].SetTime(0.1f, 127, 166, 255, 255);
		table[13][3].SetTime(0.15f, 127, 166, 255, 40);
		table[13][4].SetTime(0.5f, 127, 166, 255, 0);
		table[14] = new ColorTimeTable[5];
		table[14][0].SetTime(0.0f, 50, 153, 255, 0);
		// Green drops from 153 at the first key to 120 from this key on, so the color itself, not
		// only alpha, can differ between keys of one row.
		table[14][1].SetTime(0.1f, 50, 120, 255, 127);
		table[14][2].SetTime(0.2f, 50, 120, 255, 78);
		table[14][3].SetTime(0.4f, 50, 120, 255, 0);
		table[14][4].SetTime(1.1f, 50, 120, 255, 0);
		table[15] = new ColorTimeTable[4];
		table[15][0].SetTime(0.0f, 255, 255, 153, 0);
		table[15][1].SetTime(0.05f, 255, 255, 153, 255);
		table[15][2].SetTime(1.0f, 255, 255, 153, 255);
		table[15][3].SetTime(1.1f, 255, 255, 153, 255);
		table[16] = new ColorTimeTable[5];
		table[16][0].SetTime(0.0f, 255, 255, 153, 0);
		table[16][1].SetTime(0.05f, 255, 255, 153, 255);
		table[16][2].SetTime(0.1f, 255, 255, 153, 190);
		table[16][3].SetTime(0.15f, 255, 255, 153, 65);
		table[16][4].SetTime(0.25f, 255, 255, 153, 0);
		table[17] = new ColorTimeTable[5];
		table[17][0].SetTime(0.0f, 255, 204, 77, 0);
		table[17][1].SetTime(0.1f, 255, 204, 77, 255);
		table[17][2].SetTime(0.2f, 255, 204, 77, 128);
		table[17][3].SetTime(0.4f, 255, 204, 77, 0);
		table[17][4].SetTime(1.1f, 255, 204, 77, 0);
		table[18] = new ColorTimeTable[5];
		table[18][0].SetTime(0.0f, 255, 255, 153, 0);
		table[18][1].SetTime(0.05f, 255, 255, 153, 0);
		table[18][2].SetTime(0.1f, 255, 255, 153, 255);
		table[18][3].SetTime(0.15f, 255, 255, 153, 40);
		table[18][4].SetTime(0.5f, 255, 255, 153, 0);
		table[19] = new ColorTimeTable[5];
		table[19][0].SetTime(0.0f, 235, 180, 60, 0);
		table[19][1].SetTime(0.1f, 235, 180, 60, 128);
		table[19][2].SetTime(0.2f, 235, 180, 60, 78);
		table[19][3].SetTime(0.4f, 235, 180, 60, 0);
		table[19][4].SetTime(1.1f, 235, 180, 60, 0);

		//ブロンズに変更
		table[20] = new ColorTimeTable[5];
		table[20][0].SetTime(0.0f, 191, 89, 51, 0);
		table[20][1].SetTime(0.05f, 191, 89, 51, 255);
		table[20][2].SetTime(0.1f, 191, 89, 51, 190);
		table[20][3].SetTime(0.15f, 191, 89, 51, 65);
		table[20][4].SetTime(0.25f, 191, 89, 51, 0);
		table[21] = new ColorTimeTable[4];
		table[21][0].SetTime(0.0f, 220, 120, 80, 0);
		table[21][1].SetTime(0.05f, 220, 120, 80, 255);
		table[21][2].SetTime(0.1f, 220, 120, 80, 128);
		table[21][3].SetTime(0.45f, 220, 120, 80, 0);
		table[22] = new ColorTimeTable[5];
		table[22][0].SetTime(0.00f, 200, 100, 60, 0);
		table[22][1].SetTime(0.05f, 200, 100, 60, 255);
		table[22][2].SetTime(0.10f, 200, 100, 60, 255);
		table[22][3].SetTime(0.30f, 200, 100, 60, 50);
		table[22][4].SetTime(0.50f, 200, 100, 60, 0);
		table[23] = new ColorTimeTable[5];
		table[23][0].SetTime(0.0f, 191, 89, 51, 0);
		table[23][1].SetTime(0.07f, 191, 89, 51, 128);
		table[23][2].SetTime(0.12f, 191, 89, 51, 65);
		table[23][3].SetTime(0.17f, 191, 89, 51, 30);
		table[23][4].SetTime(0.45f, 191, 89, 51, 0);
		// Each metal group ends with a single key at time 0.0 and alpha 255, a constant opaque
		// color rather than a fade.
		table[24] = new ColorTimeTable[1];
		table[24][0].SetTime(0.0f, 191, 89, 51, 255);
		//シルバーに変更
		table[25] = new ColorTimeTable[5];
		table[25][0].SetTime(0.0f, 128, 204, 204, 0);
		table[25][1].SetTime(0.05f, 128, 204, 204, 255);
		table[25][2].SetTime(0.1f, 128, 204, 204, 190);
		table[25][3].SetTime(0.15f, 128, 204, 204, 65);
		table[25][4].SetTime(0.25f, 128, 204, 204, 0);
		table[26] = new ColorTimeTable[4];
		table[26][0].SetTime(0.0f, 128, 204, 204, 0);
		table[26][1].SetTime(0.05f, 128, 204, 204, 255);
		table[26][2].SetTime(0.1f, 128, 204, 204, 128);
		table[26][3].SetTime(0.45f, 128, 204, 204, 0);
		table[27] = new ColorTimeTable[5];
		table[27][0].SetTime(0.00f, 128, 204, 204, 0);
		table[27][1].SetTime(0.05f, 128, 204, 204, 255);
		table[27][2].SetTime(0.10f, 128, 204, 204, 255);
		table[27][3].SetTime(0.30f, 128, 204, 204, 50);
		table[27][4].SetTime(0.50f, 128, 204, 204, 0);
		table[28] = new ColorTimeTable[5];
		table[28][0].SetTime(0.0f, 128, 204, 204, 0);
		table[28][1].SetTime(0.07f, 128, 204, 204, 128);
		table[28][2].SetTime(0.12f, 128, 204, 204, 65);
		table[28][3].SetTime(0.17f, 128, 204, 204, 30);
		table[28][4].SetTime(0.45f, 128, 204, 204, 0);
		table[29] = new ColorTimeTable[1];
		table[29][0].SetTime(0.0f, 128, 204, 204, 255);
		//ゴールドに変更
		table[30] = new ColorTimeTable[5];
		table[30][0].SetTime(0.0f, 255, 170, 0, 0);
		table[30][1].SetTime(0.05f, 255, 170, 0, 255);
		table[30][2].SetTime(0.1f, 255, 170, 0, 190);
		table[30][3].SetTime(0.15f, 255, 170, 0, 65);
		table[30][4].SetTime(0.25f, 255, 170, 0, 0);
		table[31] = new ColorTimeTable[4];
		table[31][0].SetTime(0.0f, 255, 220, 100, 0);
		table[31][1].SetTime(0.05f, 255, 220, 100, 255);
		table[31][2].SetTime(0.1f, 255, 220, 100, 255);
		table[31][3].SetTime(0.45f, 255, 220, 100, 0);
		table[32] = new ColorTimeTable[5];
		table[32][0].SetTime(0.00f, 255, 220, 50, 0);
		table[32][1].SetTime(0.05f, 255, 220, 50, 255);
		table[32][2].SetTime(0.10f, 255, 220, 50, 128);
		table[32][3].SetTime(0.30f, 255, 220, 50, 50);
		table[32][4].SetTime(0.50f, 255, 220, 50, 0);
		table[33] = new ColorTimeTable[5];
		table[33][0].SetTime(0.0f, 255, 170, 0, 0);
		table[33][1].SetTime(0.07f, 255, 170, 0, 128);
		table[33][2].SetTime(0.11f, 255, 170, 0, 65);
		table[33][3].SetTime(0.17f, 255, 170, 0, 30);
		table[33][4].SetTime(0.45f, 255, 170, 0, 0);
		table[34] = new ColorTimeTable[1];
		table[34][0].SetTime(0.0f, 255, 128, 0, 255);
		//ダイアモンドに変更
		table[35] = new ColorTimeTable[5];
		table[35][0].SetTime(0.0f, 220, 220, 220, 0);
		table[35][1].SetTime(0.05f, 220, 220, 220, 255);
		table[35][2].SetTime(0.1f, 220, 220, 220, 190);
		table[35][3].SetTime(0.15f, 220, 220, 220, 65);
		table[35][4].SetTime(0.25f, 220, 220, 220, 0);
		table[36] = new ColorTimeTable[4];
		table[36][0].SetTime(0.0f, 220, 220, 220, 0);
		table[36][1].SetTime(0.05f, 220, 220, 220, 255);
		table[36][2].SetTime(0.1f, 220, 220, 220, 255);
		table[36][3].SetTime(0.45f, 220, 220, 220, 0);
		table[37] = new ColorTimeTable[5];
		table[37][0].SetTime(0.00f, 220, 220, 220, 0);
		table[37][1].SetTime(0.05f, 220, 220, 220, 255);
		table[37][2].SetTime(0.10f, 220, 220, 220, 128);
		table[37][3].SetTime(0.30f, 220, 220, 220, 50);
		table[37][4].SetTime(0.50f, 220, 220, 220, 0);
		table[38] = new ColorTimeTable[5];
		table[38][0].SetTime(0.0f, 220, 220, 220, 0);
		table[38][1].SetTime(0.07f, 220, 220, 220, 128);
		table[38][2].SetTime(0.11f, 220, 220, 220, 65);
		table[38][3].SetTime(0.17f, 220, 220, 220, 30);
		table[38][4].SetTime(0.45f, 220, 220, 220, 0);
		table[39] = new ColorTimeTable[1];
		table[39][0].SetTime(0.0f, 220, 220, 220, 255);

		// Rows 40 to 45 go in pairs per metal. The first of each pair peaks at alpha 153 at 0.02,
		// falls to 76 at 0.07 and reaches 0 by 0.27. The second holds 255 from 0.02 to 0.07 and
		// reaches 0 by 0.32.
		table[40] = new ColorTimeTable[4];
		table[40][0].SetTime(0.0f, 220, 120, 80, 0);
		table[40][1].SetTime(0.02f, 220, 120, 80, 153);
		table[40][2].SetTime(0.07f, 220, 120, 80, 76);
		table[40][3].SetTime(0.27f, 220, 120, 80, 0);
		table[41] = new ColorTimeTable[4];
		table[41][0].SetTime(0.0f, 200, 100, 60, 0);
		table[41][1].SetTime(0.02f, 200, 100, 60, 255);
		table[41][2].SetTime(0.07f, 200, 100, 60, 255);
		table[41][3].SetTime(0.32f, 200, 100, 60, 0);
		table[42] = new ColorTimeTable[4];
		table[42][0].SetTime(0.0f, 128, 204, 204, 0);
		table[42][1].SetTime(0.02f, 128, 204, 204, 153);
		table[42][2].SetTime(0.07f, 128, 204, 204, 76);
		table[42][3].SetTime(0.27f, 128, 204, 204, 0);
		table[43] = new ColorTimeTable[4];
		table[43][0].SetTime(0.0f, 128, 204, 204, 0);
		table[43][1].SetTime(0.02f, 128, 204, 204, 255);
		table[43][2].SetTime(0.07f, 128, 204, 204, 255);
		table[43][3].SetTime(0.32f, 128, 204, 204, 0);
		table[44] = new ColorTimeTable[4];
		table[44][0].SetTime(0.0f, 255, 220, 100, 0);
		table[44][1].SetTime(0.02f, 255, 220, 100, 153);
		table[44][2].SetTime(0.07f, 255, 220, 100, 76);
		table[44][3].SetTime(0.27f, 255, 220, 100, 0);
		table[45] = new ColorTimeTable[4];
		table[45][0].SetTime(0.0f, 255, 220, 50, 0);
		table[45][1].SetTime(0.02f, 255, 220, 50, 255);
		table[45][2].SetTime(0.07f, 255, 220, 50, 255);
		table[45][3].SetTime(0.32f, 255, 220, 50, 0);
		// White row that stays transparent until 0.05, reaches alpha 128 at 0.10 and is back at 0
		// by 0.35.
		table[46] = new ColorTimeTable[4];
		table[46][0].SetTime(0.00f, 255, 255, 255, 0);
		table[46][1].SetTime(0.05f, 255, 255, 255, 0);
		table[46][2].SetTime(0.10f, 255, 255, 255, 128);
		table[46][3].SetTime(0.35f, 255, 255, 255, 0);
	}
	
	/// <summary>
	/// 外部取得用
	/// </summary>
	/// <returns>テーブルデータ</returns>
	/// <param name="type">テーブルのブロックタイプ</param>
	public static ColorTimeTable[] GetTable(BlockType type, int index)
	{
		// Picks a base row for the type and adds index. Only index 0 to 4 stays inside the type's
		// own group: GetTable(BlockType.Aqua, 2) reads table[12], while index 5 would read
		// table[15], the first Thunder row. A negative index or a sum above 46 throws
		// IndexOutOfRangeException.
		switch (type)
		{
		case BlockType.Fire:
			return table[index];
		case BlockType.Wind:
			return table[5+index];
		case BlockType.Aqua:
			return table[10+index];
		case BlockType.Thunder:
			return table[15+index];			
		case BlockType.Bronze:
			return table[20+index];
		case BlockType.Silver:
			return table[25+index];
		case BlockType.Gold:
			return table[30+index];
		case BlockType.Diamond:
			return table[35+index];
		}
		// Every other BlockType value uses the Diamond base 35, so GetTable with such a type and
		// index 4 returns table[39], the single opaque key.
		return table[35+index];
	}

	public static ColorTimeTable[] GetTableSingleRemove(BlockType type, int index)
	{
		// Each metal has two rows here, so index 0 or 1 keeps to that metal;
		// GetTableSingleRemove(BlockType.Silver, 1) returns table[43]. With index 2, Bronze would
		// read table[42], a Silver row, and Gold would read table[46], the eliminate-skill row.
		switch (type)
		{
		case BlockType.Bronze:
			return table[40+index];
		case BlockType.Silver:
			return table[42+index];
		case BlockType.Gold:
			return table[44+index];
		}
		// Every other BlockType, Diamond among them, falls back to the Gold rows 44 and 45.
		return table[44+index];
	}

	/// <summary>
	/// The color argument is not read; every call returns the same row 46 array.
	/// </summary>
	public static ColorTimeTable[] GetTableEliminateSkill(int color)
	{
		return table[46];
	}

	// Update is called once per frame
	private void Update ()
	{
		
	}
}
