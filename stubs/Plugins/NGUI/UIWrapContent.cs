// NGUI replacement: UIWrapContent, keeps a few children under a scroll view and moves the ones that leave
// the view to its other end, so that they show an endless (or minIndex..maxIndex) list.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public bool cullContent = true;
	public int minIndex;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected UIScrollView mScroll;
	protected bool mHorizontal;
	protected bool mFirstTime = true;
	protected List<Transform> mChildren = new List<Transform>();

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		if (mScroll != null) mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
		mFirstTime = false;
	}

	protected virtual void OnMove(UIPanel panel) { WrapContent(); }

	// Collects the children in scroll order and lines them up itemSize apart.
	public void SortBasedOnScrollMovement()
	{
		if (!CacheScrollView()) return;
		mChildren.Clear();
		// Every child is taken here; NGUI's version can skip inactive children through a
		// hideInactive option, which this stub lacks.
		foreach (Transform t in mTrans) mChildren.Add(t);
		if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	protected bool CacheScrollView()
	{
		mTrans = transform;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
		if (mScroll == null) return false;
		// This stub treats any movement other than Horizontal as vertical; NGUI's version returns
		// false when the movement is neither Horizontal nor Vertical.
		mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
		return true;
	}

	public virtual void WrapContent()
	{
		int axis = mHorizontal ? 0 : 1;
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector3[] corners = mPanel.worldCorners;
		for (int i = 0; i < 4; ++i) corners[i] = mTrans.InverseTransformPoint(corners[i]);
		Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
		float min = corners[0][axis] - itemSize, max = corners[2][axis] + itemSize;
		bool allowFinalDrag = true;
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float distance = pos[axis] - center[axis];
			if (distance < -extents || distance > extents)
			{
				pos[axis] += distance < 0f ? extents * 2f : -extents * 2f;
				int realIndex = Mathf.RoundToInt(pos[axis] / itemSize);
				if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex)) { t.localPosition = pos; UpdateItem(t, i); }
				else allowFinalDrag = false;
			}
			else if (mFirstTime) UpdateItem(t, i);
			if (cullContent && !UICamera.IsPressed(t.gameObject))
			{
				distance = t.localPosition[axis] - center[axis] + mPanel.clipOffset[axis] - mTrans.localPosition[axis];
				NGUITools.SetActive(t.gameObject, distance > min && distance < max, false);
			}
		}
		mScroll.restrictWithinPanel = !allowFinalDrag;
		mScroll.InvalidateBounds();
	}

	protected virtual void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem == null) return;
		int realIndex = mHorizontal ? Mathf.RoundToInt(item.localPosition.x / itemSize) : Mathf.RoundToInt(item.localPosition.y / itemSize);
		onInitializeItem(item.gameObject, index, realIndex);
	}
}
