// NGUI replacement: UILabel, a text widget. It wraps and measures its text with NGUIText and resizes itself
// as its overflow method says; the text is not rendered.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] Font mTrueTypeFont;

	public FontStyle fontStyle = FontStyle.Normal;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public int spacingX;
	public int spacingY;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public bool useOriginalNGUI;

	[System.NonSerialized] string mProcessedText;
	[System.NonSerialized] Vector2 mCalculatedSize;
	[System.NonSerialized] bool mChanged = true;

	public string text
	{
		get { return mText; }
		set { value = value ?? ""; if (mText != value) { mText = value; MarkAsChanged(); } }
	}

	public int fontSize { get { return mFontSize; } set { if (mFontSize != value) { mFontSize = value; MarkAsChanged(); } } }

	public Overflow overflowMethod { get { return mOverflow; } set { if (mOverflow != value) { mOverflow = value; MarkAsChanged(); } } }

	public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; MarkAsChanged(); } }

	public string processedText { get { if (mChanged) ProcessText(); return mProcessedText; } }

	public Vector2 printedSize { get { if (mChanged) ProcessText(); return mCalculatedSize; } }

	public override void MarkAsChanged()
	{
		mChanged = true;
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText();
	}

	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.spacingX = spacingX;
		NGUIText.spacingY = spacingY;
		NGUIText.dynamicFont = mTrueTypeFont;
		NGUIText.rectWidth = NGUIText.regionWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : mWidth;
		NGUIText.rectHeight = NGUIText.regionHeight = mOverflow == Overflow.ClampContent ? mHeight : 1000000;
		NGUIText.alignment = alignment;
	}

	// Wraps the text to the label's width and resizes the label when its overflow method asks for it.
	public void ProcessText()
	{
		// With ShrinkContent the font size stays as set, so text that is too big is not shrunk to
		// fit; NGUI lowers the size step by step until the wrapped text fits the label.
		mChanged = false;
		UpdateNGUIText();
		NGUIText.WrapText(mText, out mProcessedText);
		mCalculatedSize = NGUIText.CalculatePrintedSize(mProcessedText);
		int w = Mathf.CeilToInt(mCalculatedSize.x), h = Mathf.CeilToInt(mCalculatedSize.y);
		if (mOverflow == Overflow.ResizeFreely) Resize(w, h);
		else if (mOverflow == Overflow.ResizeHeight) Resize(mWidth, h);
		mChanged = false;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) { ProcessText(); return; }
		UpdateNGUIText();
		Vector2 size = NGUIText.CalculatePrintedSize(mText);
		Resize(Mathf.Max(mWidth, Mathf.CeilToInt(size.x)), Mathf.Max(mHeight, Mathf.CeilToInt(size.y)));
	}

	// Index in processedText of the character printed at this world position, or -1.
	public int GetCharacterIndexAtPosition(Vector3 worldPos)
	{
		string s = processedText;
		UpdateNGUIText();
		Vector3 p = transform.InverseTransformPoint(worldPos);
		Vector3[] c = localCorners;
		int line = Mathf.FloorToInt((c[1].y - p.y) / Mathf.Max(1f, NGUIText.lineHeight));
		string[] lines = s.Split('\n');
		if (p.x < c[0].x || p.x > c[2].x || line < 0 || line >= lines.Length) return -1;
		int start = 0;
		for (int i = 0; i < line; ++i) start += lines[i].Length + 1;
		float lineWidth = NGUIText.CalculatePrintedSize(lines[line]).x;
		NGUIText.Alignment al = alignment != NGUIText.Alignment.Automatic ? alignment :
			(pivotOffset.x < 0.25f ? NGUIText.Alignment.Left : pivotOffset.x > 0.75f ? NGUIText.Alignment.Right : NGUIText.Alignment.Center);
		float x = c[0].x + (al == NGUIText.Alignment.Right ? mWidth - lineWidth : al == NGUIText.Alignment.Center ? (mWidth - lineWidth) * 0.5f : 0f);
		string l = lines[line];
		for (int i = 0; i < l.Length; ++i)
		{
			int sym = NGUIText.SymbolLength(l, i);
			if (sym > 0) { i += sym - 1; continue; }
			x += NGUIText.GetGlyphWidth(l[i]);
			if (p.x <= x) return start + i;
		}
		return -1;
	}

	public string GetUrlAtPosition(Vector3 worldPos) { return GetUrlAtCharacterIndex(GetCharacterIndexAtPosition(worldPos)); }

	// The url of the [url=...][/url] block around this index of processedText, or null.
	public string GetUrlAtCharacterIndex(int characterIndex)
	{
		string s = processedText;
		if (characterIndex < 0 || characterIndex >= s.Length) return null;
		int linkStart = s.LastIndexOf("[url=", characterIndex);
		if (linkStart == -1) return null;
		linkStart += 5;
		int linkEnd = s.IndexOf("]", linkStart);
		if (linkEnd == -1) return null;
		int urlEnd = s.IndexOf("[/url]", linkEnd);
		if (urlEnd != -1 && characterIndex > urlEnd) return null;
		return s.Substring(linkStart, linkEnd - linkStart);
	}
}
