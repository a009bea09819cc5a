// NGUI replacement: UIWidget, a rectangle with colour, size, pivot and depth.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Material mMat;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;
	public bool autoResizeBoxCollider;
	public UIDrawCall drawCall;

	/// <summary>
	/// This stub only stores the colour; NGUI's setter also invalidates the widget so it is
	/// redrawn.
	/// </summary>
	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }

	public int width
	{
		get { return mWidth; }
		set
		{
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight) return;
			SetDimensions(value, keepAspectRatio == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(value / aspectRatio) : mHeight);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth) return;
			SetDimensions(keepAspectRatio == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(value * aspectRatio) : mWidth, value);
		}
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public Pivot pivot { get { return mPivot; } set { if (mPivot != value) { mPivot = value; MarkAsChanged(); } } }

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public virtual Material material { get { return mMat; } set { mMat = value; } }

	public bool hasBoxCollider { get { return GetComponent<BoxCollider>() != null; } }

	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	// An anchored widget keeps its new size: the offsets of its anchors follow.
	public void SetDimensions(int w, int h) { if (Resize(w, h) && isAnchored) KeepAnchors(); }

	protected bool Resize(int w, int h)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (mWidth == w && mHeight == h) return false;
		mWidth = w;
		mHeight = h;
		if (autoResizeBoxCollider) ResizeCollider();
		MarkAsChanged();
		return true;
	}

	/// <summary>
	/// This stub leaves this empty, so nothing is rebuilt; NGUI's version flags the widget for a
	/// geometry rebuild.
	/// </summary>
	public virtual void MarkAsChanged() { }

	public void SetDirty() { MarkAsChanged(); }

	public void ResizeCollider() { NGUITools.UpdateWidgetCollider(gameObject); }

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}

	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector2 po = pivotOffset;
		Vector3 s = transform.localScale;
		transform.localPosition = new Vector3(Mathf.Lerp(left, right, po.x), Mathf.Lerp(bottom, top, po.y), transform.localPosition.z);
		Resize(Mathf.RoundToInt((right - left) / s.x), Mathf.RoundToInt((top - bottom) / s.y));
	}
}
