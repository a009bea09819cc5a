/*
 * Sets a scroll view's clip height and moves its content directly, resetting both scroll bars
 * after each change. Update keeps the NGUI scroll bar visible while the view has momentum. After
 * more than a second at rest it fades the bar out, unless the bar is always shown. Update does
 * nothing while a fade coroutine runs.
 */
using System.Collections;
using UnityEngine;

public class MHScrollViewSetter : MonoBehaviour
{
	public UIScrollView scrollView;
	public UIPanel panel;
	public UIScrollBar scrollBar;
	public MHScrollBar mhScrollBar;
	public MHGridView gridView;
	public float bottomRowHeight = 90f;
	public bool isAlwaysSB;
	public bool isFading;

	const float FadeTime = 0.3f;
	float _idleTime;

	public void SetHeight(int rowCount)
	{
		// Remaining height minus the bottom rows, never below 0: 800 with two rows of 90 gives
		// 620.
		float height = Mathf.Max(0f, MenuSceneSingleton<MenuController>.GetInstance().remainHeight - rowCount * bottomRowHeight);
		Vector4 region = panel.baseClipRegion;
		panel.baseClipRegion = new Vector4(region.x, region.y, region.z, height);
		ResetScrollBar();
	}

	public void ShowScrollBar(bool isShow, SimpleCallback callback = null)
	{
		// A new fade replaces one in progress instead of both writing alpha.
		StopAllCoroutines();
		StartCoroutine(_Fade(isShow ? 1f : 0f, callback));
	}

	IEnumerator _Fade(float to, SimpleCallback callback)
	{
		isFading = true;
		float from = scrollBar.alpha;
		for (float t = 0f; t < FadeTime; t += Time.deltaTime)
		{
			scrollBar.alpha = Mathf.Lerp(from, to, t / FadeTime);
			yield return null;
		}
		scrollBar.alpha = to;
		isFading = false;
		_idleTime = 0f;
		if (callback != null)
		{
			callback.SendCallback();
		}
	}

	void Update()
	{
		if (isAlwaysSB || isFading)
		{
			return;
		}
		if (scrollView.currentMomentum.sqrMagnitude > 0.01f)
		{
			_idleTime = 0f;
			scrollBar.alpha = 1f;
		}
		else if (scrollBar.alpha > 0f && (_idleTime += Time.deltaTime) > 1f)
		{
			ShowScrollBar(false);
		}
	}

	public void ResetScrollBar()
	{
		scrollView.UpdateScrollbars(true);
		mhScrollBar.Reinit();
	}

	public void GoToTopDirectly()
	{
		_MoveTo(0f);
	}

	public void MoveToItem(object item)
	{
		Card card = (Card)item;
		int index = gridView.gridCardList.FindIndex(x => x.card != null && x.card.cardId == card.cardId);
		if (index < 0)
		{
			return;
		}
		// Row index times row pitch: index 7 with 3 per line is row 2. The offset is clamped so
		// the view doesn't scroll past the bound's height.
		float y = (index / gridView.maxPerLine) * (gridView.cellHeight + gridView.padding);
		float max = gridView.bound.gameObject.activeSelf ? gridView.bound.height - panel.baseClipRegion.w : 0f;
		_MoveTo(Mathf.Clamp(y, 0f, Mathf.Max(0f, max)));
	}

	void _MoveTo(float y)
	{
		scrollView.DisableSpring();
		scrollView.currentMomentum = Vector3.zero;
		scrollView.transform.localPosition = new Vector3(0f, y, 0f);
		panel.clipOffset = new Vector2(0f, -y);
		ResetScrollBar();
	}
}
