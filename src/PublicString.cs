/*
 * Builds string tables once, so callers fetch number text and per-attribute sprite names by index
 * instead of formatting them each time. It also supplies two localized labels and a
 * thousands-separated number format.
 */
using System.Globalization;

public static class PublicString
{
	/// <summary>
	/// Holds "0".."1999"; an index below 0 or at 2000 or more throws.
	/// </summary>
	public static readonly string[] intStringArr = _Numbers(2000);

	public static readonly string[] elementIconFrameString = _Elements("frame_{0}");
	public static readonly string[] elementIconBallString = _Elements("icon_{0}");
	public static readonly string[] elementIconBallString2 = _Elements("ball_{0}");
	public static readonly string[] elementIconLvString = _Elements("lv_{0}");
	public static readonly string[] elementSpriteString = _Elements("dimaond_{0}");

	public static readonly string[] cardButtonSymbolString = { "icon_favor_top", "icon_favor", "icon_top" };

	public const string icon_empty_for_galley = "icon_empty_for_galley";

	/// <summary>
	/// Computed on every read, not stored.
	/// </summary>
	public static string detail
	{
		get { return LM.Text("LABEL_DETAIL", TranslationTable.MCSV); }
	}

	public static string select
	{
		get { return LM.Text("LABEL_SELECT", TranslationTable.MCSV); }
	}

	public static string ToCommaString(int value)
	{
		// Invariant culture keeps the comma separator whatever the device locale, e.g. 1234567
		// gives "1,234,567" and -5000 gives "-5,000".
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	private static string[] _Numbers(int count)
	{
		string[] arr = new string[count];
		for (int i = 0; i < count; i++)
			arr[i] = i.ToString();
		return arr;
	}

	private static string[] _Elements(string format)
	{
		// The length is the numeric value of AttributeType.Heal, so there is one entry for each
		// attribute index below it.
		string[] arr = new string[(int)AttributeType.Heal];
		for (int i = 0; i < arr.Length; i++)
			arr[i] = string.Format(format, GameUtils.GetAttributeSpriteName(i));
		return arr;
	}
}
