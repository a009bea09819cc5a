// NGUI replacement: UISpriteData, where a sprite sits in its atlas texture, with its borders.
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
	public int borderTop;
	public int borderBottom;
}
