// NGUI replacement: UITexture, a widget showing a texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>
	/// Nothing here reads fixedAspect, while in NGUI it keeps the drawn texture at the texture's
	/// own aspect ratio.
	/// </summary>
	public bool fixedAspect;

	public Texture mainTexture { get { return mTexture; } set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } } }

	public Rect uvRect { get { return mRect; } set { if (mRect != value) { mRect = value; MarkAsChanged(); } } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null && (mType == Type.Simple || mType == Type.Filled))
			Resize(Mathf.RoundToInt(mTexture.width * mRect.width), Mathf.RoundToInt(mTexture.height * mRect.height));
	}
}
