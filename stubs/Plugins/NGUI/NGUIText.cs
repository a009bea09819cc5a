// NGUI replacement: NGUIText, the text settings and measures labels print with. Glyphs are measured, not rendered:
// a character is half the font size wide (full width for CJK and other wide scripts), a line is the font size high.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	public static Font dynamicFont;
	public static int fontSize = 16;
	public static float spacingX;
	public static float spacingY;
	public static int rectWidth = 1000000;
	public static int rectHeight = 1000000;
	public static int regionWidth = 1000000;
	public static int regionHeight = 1000000;
	public static Alignment alignment = Alignment.Left;

	static readonly Regex mSymbol = new Regex(@"\G\[(?:-|[0-9a-fA-F]{2}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	// Length of the markup symbol ([b], [ff0000], [-], [url=...], ...) that starts at index, or 0.
	public static int SymbolLength(string text, int index)
	{
		if (index >= text.Length || text[index] != '[') return 0;
		Match m = mSymbol.Match(text, index);
		return m.Success ? m.Length : 0;
	}

	public static float GetGlyphWidth(char ch) { return (ch < 0x1100 ? 0.5f : 1f) * fontSize + spacingX; }

	public static float lineHeight { get { return fontSize + spacingY; } }

	// Size of the text as printed, line breaks included, without wrapping.
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float maxX = 0f, x = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			int sym = SymbolLength(text, i);
			if (sym > 0) { i += sym - 1; continue; }
			if (text[i] == '\n') { maxX = Mathf.Max(maxX, x); x = 0f; ++lines; continue; }
			x += GetGlyphWidth(text[i]);
		}
		return new Vector2(Mathf.Max(maxX, x), lines * fontSize + (lines - 1) * spacingY);
	}

	// Index of the first character of the longest end of the text that fits in regionWidth.
	public static int CalculateOffsetToFit(string text)
	{
		if (string.IsNullOrEmpty(text) || regionWidth < 1) return 0;
		float remaining = regionWidth;
		int i = text.Length;
		while (i > 0 && remaining > 0f) remaining -= GetGlyphWidth(text[--i]);
		if (remaining < 0f) ++i;
		return i;
	}

	// Breaks the text into lines no wider than regionWidth (at a space where it can), markup kept;
	// false when lines had to be dropped to fit regionHeight.
	public static bool WrapText(string text, out string finalText)
	{
		List<string> lines = new List<string>();
		StringBuilder line = new StringBuilder();
		float x = 0f;
		int lastSpace = -1;
		for (int i = 0; i < text.Length; ++i)
		{
			int sym = SymbolLength(text, i);
			if (sym > 0) { line.Append(text, i, sym); i += sym - 1; continue; }
			char c = text[i];
			if (c == '\n') { lines.Add(line.ToString()); line.Clear(); x = 0f; lastSpace = -1; continue; }
			float w = GetGlyphWidth(c);
			if (x + w > regionWidth && x > 0f)
			{
				if (c == ' ') { lines.Add(line.ToString()); line.Clear(); x = 0f; lastSpace = -1; continue; }
				if (lastSpace >= 0)
				{
					string rest = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
					lines.Add(line.ToString(0, lastSpace));
					line.Clear().Append(rest);
					x = CalculatePrintedSize(rest).x;
				}
				else { lines.Add(line.ToString()); line.Clear(); x = 0f; }
				lastSpace = -1;
			}
			if (c == ' ') lastSpace = line.Length;
			line.Append(c);
			x += w;
		}
		lines.Add(line.ToString());
		int maxLines = (int)Mathf.Clamp((regionHeight + spacingY) / Mathf.Max(1f, lineHeight), 1f, 1000000f);
		bool fits = lines.Count <= maxLines;
		if (!fits) lines.RemoveRange(maxLines, lines.Count - maxLines);
		finalText = string.Join("\n", lines);
		return fits;
	}
}
