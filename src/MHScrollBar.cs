using UnityEngine;

// The menus' thin scroll bar: a thumb (foreground) on a track (background) that follows its scroll view.
public class MHScrollBar : MonoBehaviour
{
	public UIScrollView scrollView;
	public UISprite foreground;
	public UISprite background;
	// The short bar (the Live2D daily voice box): the thumb may get smaller.
	public bool isSmaller;

	public Collider collider { get { return GetComponent<Collider>(); } }

	// The content changed: the thumb is sized again and put back at the top.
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
		_Layout(scrollable > 0f ? Mathf.Clamp01((b.max.y - (clip.y + clip.w * 0.5f)) / scrollable) : 0f);
	}

	// progress: 0 the top of the content is shown, 1 its bottom.
	void _Layout(float progress)
	{
		float content = scrollView.bounds.size.y;
		float view = scrollView.panel.finalClipRegion.w;
		int track = background.height;
		int thumb = Mathf.Max(isSmaller ? 10 : 30, Mathf.RoundToInt(track * (content > view ? view / content : 1f)));
		foreground.height = Mathf.Min(thumb, track);
		Vector3 p = foreground.transform.localPosition;
		p.y = background.transform.localPosition.y + (track - foreground.height) * (0.5f - progress);
		foreground.transform.localPosition = p;
	}
}
