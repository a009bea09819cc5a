/*
 * Extends NGUI's UIWrapContent to recycle a fixed pool of child items over a bounded index range
 * that Init sets, instead of Start. Init resets the range, wraps the children once with every item
 * refreshed, and hooks the panel's clip movement to OnMove so scrolling rewraps them. WrapContent
 * moves children that drift past the visible area to the far end of the pool. UpdateItem reports
 * each child's real index to onInitializeItem and hides the child when that index is out of range.
 */
using UnityEngine;
using System;

[AddComponentMenu("NGUI/Interaction/Wrap Content")]
public class MHUIWrapContent : UIWrapContent
{
    /// <summary>
    /// Left empty so no layout happens until Init supplies the range.
    /// </summary>
    protected override void Start ()
    {
    }

    public void Init(int _maxIndex)
    {
        // mFirstTime makes WrapContent call UpdateItem for every child, including those that did
        // not move.
        this.mFirstTime = true;
        // Indices run from -_maxIndex up to 0; when both are 0, the range checks below treat the
        // content as unbounded.
        this.minIndex = -_maxIndex;
        this.maxIndex = 0;
        this.SortBasedOnScrollMovement();
        this.WrapContent();

        if (this.mScroll != null) this.mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
        this.mFirstTime = false;
    }

    // 重載WrapContent方法在其中自訂一些參數       
    public override void WrapContent()
    {
        // Half the pool size in items: five children give 2.5, so a child more than 2.5 heights
        // from the center moves five heights to the other side.
        float extents = mChildren.Count * 0.5f;

        // Corners are converted into this transform's local space so distances compare directly
        // with child local positions.
        Vector3[] worldCorners = mPanel.worldCorners;
        for (int i = 0; i < 4; ++i)
        {
            Vector3 v = worldCorners[i];
            v = mTrans.InverseTransformPoint(v);
            worldCorners[i] = v;
        }

        Vector3 center = Vector3.Lerp(worldCorners[0], worldCorners[2], 0.5f);

        bool allowFinalDrag = true;
        float totalExtents = extents * 2f;

        if (mHorizontal)
        {
            float min = worldCorners[0].x - itemSize;
            float max = worldCorners[2].x + itemSize;

            for (int i = 0, imax = mChildren.Count; i < imax; ++i)
            {
                Transform t = mChildren[i];
                float distance = t.localPosition.x - center.x;
                float totalWidth = t.GetComponentInChildren<UIWidget>().width;
                float widthExtents = totalExtents * totalWidth;

                if (distance < -extents * totalWidth)
                {
                    Vector3 pos = t.localPosition;
                    pos.x += widthExtents;
                    distance = pos.x - center.x;
                    int realIndex = Mathf.RoundToInt(pos.x / itemSize);

                    // A move is kept only if the new real index lies inside the range or the range
                    // is unbounded; otherwise the child stays where it is and allowFinalDrag is
                    // cleared.
                    if (this.minIndex == this.maxIndex || (this.minIndex <= realIndex && realIndex <= this.maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allowFinalDrag = false;
                }
                else if (distance > extents * totalWidth)
                {
                    Vector3 pos = t.localPosition;
                    pos.x -= widthExtents;
                    distance = pos.x - center.x;
                    int realIndex = Mathf.RoundToInt(pos.x / itemSize);

                    if (this.minIndex == this.maxIndex || (this.minIndex <= realIndex && realIndex <= this.maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allowFinalDrag = false;
                }
                else if (mFirstTime) UpdateItem(t, i);

                if (cullContent)
                {
                    distance += mPanel.clipOffset.x - mTrans.localPosition.x;
                    // Children are shown only within one item size beyond the panel edges; a child
                    // under a press is left alone so an ongoing drag is not cut off.
                    if (!UICamera.IsPressed(t.gameObject)) NGUITools.SetActive(t.gameObject, (distance > min && distance < max), false);
                }
            }
        }
        else
        {
            float min = worldCorners[0].y - itemSize;
            float max = worldCorners[2].y + itemSize;

            for (int i = 0, imax = mChildren.Count; i < imax; ++i)
            {
                Transform t = mChildren[i];
                float distance = t.localPosition.y - center.y;
                float totalHeight = t.GetComponentInChildren<UIWidget>().height;
                float heightExtents = totalExtents * totalHeight;

                if (distance < -extents * totalHeight)
                {
                    Vector3 pos = t.localPosition;
                    pos.y += heightExtents;
                    distance = pos.y - center.y;
                    int realIndex = Mathf.RoundToInt(pos.y / itemSize);

                    if (this.minIndex == this.maxIndex || (this.minIndex <= realIndex && realIndex <= this.maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allowFinalDrag = false;
                }
                else if (distance > extents * totalHeight)
                {
                    Vector3 pos = t.localPosition;
                    pos.y -= heightExtents;
                    distance = pos.y - center.y;
                    int realIndex = Mathf.RoundToInt(pos.y / itemSize);

                    if (this.minIndex == this.maxIndex || (this.minIndex <= realIndex && realIndex <= this.maxIndex))
                    {
                        t.localPosition = pos;
                        UpdateItem(t, i);
                    }
                    else allowFinalDrag = false;
                }
                else if (mFirstTime) UpdateItem(t, i);

                // Vertical culling also hides pool children whose index lies outside the span
                // between |minIndex| and |maxIndex|, so a short list shows no extra items; with
                // minIndex -2 and maxIndex 0, only children 0 to 2 can be visible.
                if (cullContent)
                {
                    //for limited items
                    bool isCullingKids = !((i <= Math.Abs(minIndex) && i >= Math.Abs(maxIndex)) ||
                                        (i >= Math.Abs(minIndex) && i <= Math.Abs(maxIndex)));
                    distance += mPanel.clipOffset.y - mTrans.localPosition.y;
                    if (!UICamera.IsPressed(t.gameObject))
                        NGUITools.SetActive(t.gameObject, !isCullingKids && (distance > min && distance < max), false);
                }
            }
        }


        // When any child could not wrap because the range ended, the scroll view is restricted to
        // the panel so it springs back at the ends.
        mScroll.restrictWithinPanel = !allowFinalDrag;
        mScroll.InvalidateBounds();
    }

    //  重載UpdateItem方法在其中自訂一些參數 
    protected override void UpdateItem(Transform item, int index)
    {
        // The real index is the child's position along the scroll axis divided by itemSize; in a
        // vertical list, items below the origin get negative indices.
        int realIndex = mScroll.movement == UIScrollView.Movement.Vertical ? Mathf.RoundToInt(item.localPosition.y / itemSize) : Mathf.RoundToInt(item.localPosition.x / itemSize);
        bool show = realIndex >= this.minIndex && realIndex <= this.maxIndex;
 
        // The callback runs even for out-of-range indices, so handlers must check bounds
        // themselves.
        if (onInitializeItem != null)
        {
            onInitializeItem(item.gameObject, index, realIndex);
        }
        NGUITools.SetActive(item.gameObject, show, false);        
    }
}
