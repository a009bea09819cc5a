/// <summary>
/// Helpers for NGUI labels: TrimLine drops one trailing character at a time, adding the ellipsis,
/// until _Lines, which wraps with the label's own settings in a near-unbounded height, reports at
/// most maxLines.
/// </summary>
public static class ExtendUILabel
{
	public static int LineCount(UILabel label)
	{
		return label.processedText.Split('\n').Length;
	}

	public static void TrimLine(UILabel label, string text, int maxLines, string ellipsis)
	{
		string shown = text;
		for (int len = text.Length; len > 0 && _Lines(label, shown) > maxLines; len--)
			shown = text.Substring(0, len - 1) + ellipsis;
		label.text = shown;
	}

	private static int _Lines(UILabel label, string text)
	{
		string wrapped;
		label.UpdateNGUIText();
		NGUIText.regionHeight = 1000000;
		NGUIText.WrapText(text, out wrapped);
		return wrapped.Split('\n').Length;
	}
}
