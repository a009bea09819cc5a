/*
 * Base for scrolling dialogs. Show fades the panel in; Close fades it out and destroys the object
 * once faded. It gives its panels consecutive sorting orders and can size the clip region to the
 * content. Start hides the panel only if Show has not run yet.
 */
using UnityEngine;

public class QADialog : MonoBehaviour
{
	[SerializeField] protected UIPanel panel;
	[SerializeField] protected UIPanel scrollPanel;
	[SerializeField] protected UIScrollView scrollView;
	[SerializeField] protected UIScrollBar scrollBar;
	[SerializeField] protected UIWidget background;
	[SerializeField] protected UIWidget topFrame;
	[SerializeField] protected UIWidget bottomFrame;
	[SerializeField] protected int maxHeight = 700;

	private bool _isShown;

	protected virtual void Start()
	{
		if (!_isShown)
		{
			// Without this, a dialog created but not yet shown would be visible before Show fades
			// it in.
			panel.alpha = 0f;
		}
	}

	public void Show()
	{
		_isShown = true;
		gameObject.SetActive(true);
		AnimationHelper.FadeUIPanel(panel, 0f, 1f, AnimationTime.MenuTransitionFadeIn);
	}

	public void Close()
	{
		// Fades from the current alpha, so closing mid-fade-in does not jump to full opacity
		// first.
		AnimationHelper.FadeUIPanel(panel, panel.alpha, 0f, AnimationTime.MenuTransitionFadeOut, 0f, EaseType.Default, GameTools.CreateCallback(() => Destroy(gameObject)));
	}

	public void SetupSortingOrder(int sortingOrder)
	{
		UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < panels.Length; i++)
		{
			// Each panel gets the next order in GetComponentsInChildren order, e.g. base 40 with
			// three panels gives 40, 41 and 42.
			panels[i].sortingOrder = sortingOrder + i;
		}
	}

	public void CheckNeedScrollBar(bool fitContent, bool resetPosition)
	{
		float contentHeight = NGUIMath.CalculateRelativeWidgetBounds(scrollView.transform).size.y;
		Vector4 clip = scrollPanel.baseClipRegion;
		if (fitContent)
		{
			// maxHeight caps the clip height: with a cap of 700, content 900 high gives a clip of
			// 700 and a scroll bar, while content 500 high gives 500 and none.
			clip.w = Mathf.Min(contentHeight, maxHeight);
			scrollPanel.baseClipRegion = clip;
			// The background grows by the two frame heights on top of the rounded clip height.
			background.height = Mathf.RoundToInt(clip.w) + topFrame.height + bottomFrame.height;
		}
		bool isScroll = contentHeight > clip.w;
		scrollView.enabled = isScroll;
		scrollBar.gameObject.SetActive(isScroll);
		if (resetPosition)
		{
			scrollView.ResetPosition();
		}
	}
}
