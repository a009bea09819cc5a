// NGUI replacement: UIRect, the base of widgets and panels: alpha and the four side anchors.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	// Corners in world space: bottom-left, top-left, top-right, bottom-right.
	public abstract Vector3[] worldCorners { get; }

	public Transform cachedTransform { get { return transform; } }

	public UIRect parent
	{
		get { Transform p = transform.parent; return p != null ? NGUITools.FindInParents<UIRect>(p.gameObject) : null; }
	}

	public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		ResetAndUpdateAnchors();
	}

	public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.Set(left, leftOffset);
		bottomAnchor.Set(bottom, bottomOffset);
		rightAnchor.Set(right, rightOffset);
		topAnchor.Set(top, topOffset);
		ResetAndUpdateAnchors();
	}

	public void ResetAnchors() { }

	public void ResetAndUpdateAnchors() { ResetAnchors(); UpdateAnchors(); }

	// Places the anchored sides relative to their targets; sides without a target stay where they are.
	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Transform p = transform.parent;
		Vector4 cur = SidesIn(p, worldCorners);
		float left = Side(leftAnchor, p, true, cur.x);
		float bottom = Side(bottomAnchor, p, false, cur.y);
		float right = Side(rightAnchor, p, true, cur.z);
		float top = Side(topAnchor, p, false, cur.w);
		OnAnchor(left, bottom, right, top);
	}

	// Sets the offsets of the anchored sides so that they hold the sides where they are now.
	protected void KeepAnchors()
	{
		Transform p = transform.parent;
		Vector4 cur = SidesIn(p, worldCorners);
		Keep(leftAnchor, p, true, cur.x);
		Keep(bottomAnchor, p, false, cur.y);
		Keep(rightAnchor, p, true, cur.z);
		Keep(topAnchor, p, false, cur.w);
	}

	static void Keep(AnchorPoint a, Transform space, bool horizontal, float side)
	{
		if (a.target != null) a.absolute = Mathf.RoundToInt(side - (Side(a, space, horizontal, 0f) - a.absolute));
	}

	// Receives the new sides in the parent's space.
	protected abstract void OnAnchor(float left, float bottom, float right, float top);

	static float Side(AnchorPoint a, Transform space, bool horizontal, float current)
	{
		if (a.target == null) return current;
		UIRect rect = a.target.GetComponent<UIRect>();
		Vector4 s = rect != null ? SidesIn(space, rect.worldCorners) : SidesIn(space, new Vector3[] { a.target.position });
		return (horizontal ? Mathf.LerpUnclamped(s.x, s.z, a.relative) : Mathf.LerpUnclamped(s.y, s.w, a.relative)) + a.absolute;
	}

	// (left, bottom, right, top) of the given world points in the local space of 'space' (world if null).
	static Vector4 SidesIn(Transform space, Vector3[] corners)
	{
		Vector4 s = new Vector4(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
		foreach (Vector3 c in corners)
		{
			Vector3 v = space != null ? space.InverseTransformPoint(c) : c;
			s.x = Mathf.Min(s.x, v.x); s.y = Mathf.Min(s.y, v.y);
			s.z = Mathf.Max(s.z, v.x); s.w = Mathf.Max(s.w, v.y);
		}
		return s;
	}

	protected void OnEnable() { if (updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors(); }

	protected void Start() { if (updateAnchors == AnchorUpdate.OnStart) UpdateAnchors(); }

	public void Update() { if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors(); }
}
