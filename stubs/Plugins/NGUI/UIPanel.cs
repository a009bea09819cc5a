// NGUI replacement: UIPanel, the clipping area widgets are drawn in (clip region, offset, softness, alpha, depth, sorting).
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue { Automatic, StartAt, Explicit }
	public delegate void OnClippingMoved(UIPanel panel);

	public OnClippingMoved onClipMove;
	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	public int sortingOrder;
	public bool widgetsAreStatic;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	// A panel clips when its clip region has a size.
	public bool hasClipping { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) < 0.001f && Mathf.Abs(mClipOffset.y - value.y) < 0.001f) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	// Centre and size of the visible area in the panel's space; without clipping, the screen as the UI root sees it.
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			Vector2 centre = hasClipping ? new Vector2(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y) : Vector2.zero;
			return new Vector4(centre.x, centre.y, size.x, size.y);
		}
	}

	public float width { get { return GetViewSize().x; } }

	public float height { get { return GetViewSize().y; } }

	public Vector2 GetViewSize()
	{
		if (hasClipping) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		float h = root != null ? root.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / Mathf.Max(1, Screen.height), h);
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f, x1 = x0 + cr.z, y1 = y0 + cr.w;
			Transform t = transform;
			return new Vector3[] { t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f), t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f) };
		}
	}

	// Offset that keeps the content (min, max in the panel's space) within the visible area.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		Vector2 half = new Vector2(cr.z * 0.5f, cr.w * 0.5f);
		Vector2 minArea = new Vector2(cr.x - half.x, cr.y - half.y) + mClipSoftness;
		Vector2 maxArea = new Vector2(cr.x + half.x, cr.y + half.y) - mClipSoftness;
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	// The anchored sides move the clip region.
	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector3 lp = transform.localPosition;
		mClipRange = new Vector4((left + right) * 0.5f - lp.x - mClipOffset.x, (bottom + top) * 0.5f - lp.y - mClipOffset.y, right - left, top - bottom);
	}
}
