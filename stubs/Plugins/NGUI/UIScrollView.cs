// NGUI replacement: UIScrollView, moves its panel's content (the transform one way, the clip offset the other)
// when dragged, by its scroll bar, or from code, and keeps the content within the panel.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public UIProgressBar verticalScrollBar;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	// The game's addition: set while a grid view lays the content out.
	public bool isUIGridViewSetting;

	[System.NonSerialized] Bounds mBounds;
	[System.NonSerialized] bool mCalculatedBounds;
	[System.NonSerialized] bool mPressed;
	[System.NonSerialized] bool mDragStarted;
	[System.NonSerialized] bool mIgnoreCallbacks;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	// Bounds of the content in the scroll view's space.
	public Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds) { mCalculatedBounds = true; mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false); }
			return mBounds;
		}
	}

	void Start()
	{
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
	}

	void OnScrollBar() { UpdatePosition(true); }

	public void InvalidateBounds() { mCalculatedBounds = false; }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
		UpdateScrollbars(false);
	}

	// Brings the content back within the panel (at once, or with a spring); true if it had to move.
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) constraint.x = 0f;
		if (!canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring)
		{
			Vector3 pos = transform.localPosition + constraint;
			SpringPanel.Begin(gameObject, new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z), 8f);
		}
		else
		{
			MoveRelative(constraint);
			currentMomentum = Vector3.zero;
		}
		return true;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	// Shows the content from x (0 left, 1 right) and y (0 top, 1 bottom).
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		Vector3 move = new Vector3(canMoveHorizontally ? clip.x - ox : 0f, canMoveVertically ? clip.y - oy : 0f, 0f);
		mIgnoreCallbacks = true;
		MoveRelative(move);
		mIgnoreCallbacks = false;
		if (updateScrollbars) UpdateScrollbars(true);
	}

	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(0f, 0f, true);
	}

	// The game's variant of NGUI's UpdatePosition: moves the content to where the scroll bar points.
	public void UpdatePosition(bool instant)
	{
		if (mIgnoreCallbacks || verticalScrollBar == null) return;
		mCalculatedBounds = false;
		SetDragAmount(0f, verticalScrollBar.value, true);
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	// Sets the scroll bar from the content position: 0 shows the top, 1 the bottom.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mCalculatedBounds = false;
		if (verticalScrollBar == null || mIgnoreCallbacks) return;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float scrollable = b.size.y - clip.w;
		mIgnoreCallbacks = true;
		verticalScrollBar.value = scrollable > 0f ? (b.max.y - (clip.y + clip.w * 0.5f)) / scrollable : 0f;
		mIgnoreCallbacks = false;
	}

	public void Press(bool pressed)
	{
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			currentMomentum = Vector3.zero;
			DisableSpring();
			return;
		}
		mPressed = false;
		if (restrictWithinPanel && panel.hasClipping) RestrictWithinBounds(dragEffect == DragEffect.None);
		if (mDragStarted && onDragFinished != null) onDragFinished();
		mDragStarted = false;
	}

	// Moves the content with the current touch.
	public void Drag()
	{
		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		if (!mPressed || touch == null) return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Camera cam = UICamera.currentCamera;
		Vector3 offset = touch.delta;
		if (cam != null) offset = cam.ScreenToWorldPoint(touch.pos) - cam.ScreenToWorldPoint(touch.pos - touch.delta);
		if (cam != null && transform.parent != null) offset = transform.parent.InverseTransformVector(offset);
		if (!canMoveHorizontally) offset.x = 0f;
		if (!canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		currentMomentum = offset;
		MoveRelative(offset);
		if (restrictWithinPanel && panel.hasClipping && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
	}
}
