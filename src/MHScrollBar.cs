/*
 * Drives a custom vertical scroll bar from a scroll view each frame. LateUpdate measures how far
 * the content has scrolled, and _Layout sizes the thumb to the visible share and places it along
 * the track.
 */
using UnityEngine;

public class MHScrollBar : MonoBehaviour
{
	public UIScrollView scrollView;
	public UISprite foreground;
	public UISprite background;
	public bool isSmaller;

	public Collider collider { get { return GetComponent<Collider>(); } }

	public void Reinit()
	{
		scrollView.InvalidateBounds();
		_Layout(0f);
	}

	void LateUpdate()
	{
		Bounds b = scrollView.bounds;
		Vector4 clip = scrollView.panel.finalClipRegion;
		float scrollable = b.size.y - clip.w;
		// Progress runs from 0 at the top to 1 at the bottom, and stays 0 when the content fits
		// the view.
		_Layout(scrollable > 0f ? Mathf.Clamp01((b.max.y - (clip.y + clip.w * 0.5f)) / scrollable) : 0f);
	}

	void _Layout(float progress)
	{
		float content = scrollView.bounds.size.y;
		float view = scrollView.panel.finalClipRegion.w;
		int track = background.height;
		// With track 300, content 1000 and view 250 the thumb is 75. The floor is 10 or 30, and
		// the thumb never exceeds the track.
		int thumb = Mathf.Max(isSmaller ? 10 : 30, Mathf.RoundToInt(track * (content > view ? view / content : 1f)));
		foreground.height = Mathf.Min(thumb, track);
		Vector3 p = foreground.transform.localPosition;
		// Progress 0 puts the thumb half the spare length above the track centre, and 1 puts it
		// the same distance below.
		p.y = background.transform.localPosition.y + (track - foreground.height) * (0.5f - progress);
		foreground.transform.localPosition = p;
	}
}
