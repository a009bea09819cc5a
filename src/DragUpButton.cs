/// <summary>
/// Drags targetGo up and down with the pointer, then on release either springs it to a top resting
/// height or slides it back to its start and hides it. Start caches targetGo's RectTransform and
/// start position, which OnDrag, OnEndDrag and Reset all read, so Start must run before any drag.
/// All heights depend on YPData.resolutionSet: W3H4 uses a top of 433 and a snap threshold of 383,
/// other resolutions use 377 and 327. Moves run as MHTween MoveTo tweens, and completion callbacks
/// chain Reposition, Reposition2 and the final hide.
/// </summary>
public class DragUpButton : SimpleButton, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
{
	public UnityEngine.GameObject targetGo;

	public UnityEngine.RectTransform rectTransform;

	private UnityEngine.RectTransform _rectTransform;

	private float _offset;

	private UnityEngine.Vector3 _orgPos;

	private float _time;

	private UnityEngine.EventSystems.PointerEventData _eventData;

	public void Start()
	{
		_rectTransform = targetGo.GetComponent<UnityEngine.RectTransform>();
		_orgPos = targetGo.transform.localPosition;
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
	}

	public void SetIsMoving(bool isMove)
	{
	}

	public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!targetGo.activeSelf)
		{
			targetGo.SetActive(true);
		}
		UnityEngine.Vector2 localPoint = UnityEngine.Vector2.zero;
		// Maps the pointer into the public rectTransform's local space; that rect is only the
		// reference frame, while _rectTransform belongs to the target that is moved.
		UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPoint);
		float num = 0f;
		// Only an upper clamp applies, with no lower bound. Example on W3H4: a local y of 500
		// becomes 433, and a y of -200 stays -200.
		if (YPData.resolutionSet == Resolution.W3H4)
		{
			num = localPoint.y;
			localPoint = new UnityEngine.Vector2(0f, num);
			if (num > 433f)
			{
				num = 433f;
			}
		}
		else
		{
			num = localPoint.y;
			if (num > 377f)
			{
				num = 377f;
			}
		}
		localPoint = new UnityEngine.Vector2(0f, num);
		// x and z keep the target's current anchored values, so only y follows the pointer.
		_rectTransform.transform.localPosition = new UnityEngine.Vector3(_rectTransform.anchoredPosition3D.x, localPoint.y, _rectTransform.anchoredPosition3D.z);
	}

	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		UnityEngine.Vector2 localPoint = UnityEngine.Vector2.zero;
		UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPoint);
		// Release counts as a dismissal when the pointer ends at or below -350, or when the last
		// frame's delta moved downward. In that case Reset slides the target back and hides it.
		if (!(localPoint.y > -350f) || !(eventData.delta.y >= 0f))
		{
			Reset();
			return;
		}
		float num = 0f;
		num = ((YPData.resolutionSet != Resolution.W3H4) ? 377f : 433f);
		UnityEngine.Vector3 localPos = UnityEngine.Vector3.zero;
		System.Collections.Hashtable animTable;
		if (YPData.resolutionSet == Resolution.W3H4)
		{
			// Past the threshold, which sits 50 below the top, the target springs straight to the
			// top with back easing over 0.3 s. Example: on a non-W3H4 screen, a release at y 340
			// is above 327 and tweens to 377.
			if (localPoint.y > 383f)
			{
				localPos = new UnityEngine.Vector3(_rectTransform.anchoredPosition3D.x, num, _rectTransform.anchoredPosition3D.z);
				animTable = MHTween.TableSet5(localPos, 0.3f, true, GoEaseType.EaseInOutBack);
				MHTween.Do(targetGo, TweenAction.MoveTo, animTable);
				return;
			}
		}
		else if (localPoint.y > 327f)
		{
			localPos = new UnityEngine.Vector3(_rectTransform.anchoredPosition3D.x, num, _rectTransform.anchoredPosition3D.z);
			animTable = MHTween.TableSet5(localPos, 0.3f, true, GoEaseType.EaseInOutBack);
			MHTween.Do(targetGo, TweenAction.MoveTo, animTable);
			return;
		}
		// Below the threshold, with upward motion, the target moves linearly to the top in 0.3 s.
		// Reposition then dips it to the threshold in 0.05 s, and Reposition2 returns it to the
		// top in 0.4 s, giving a bounce.
		localPos = new UnityEngine.Vector3(_rectTransform.anchoredPosition3D.x, num, _rectTransform.anchoredPosition3D.z);
		animTable = MHTween.TableSet5(localPos, 0.3f, true, GoEaseType.easeLinearTween);
		MHTween.Do(targetGo, TweenAction.MoveTo, animTable, null, GameTools.CreateCallback(delegate
		{
			Reposition();
		}));
	}

	public void Reposition()
	{
		float y = 0f;
		y = ((YPData.resolutionSet != Resolution.W3H4) ? 327f : 383f);
		UnityEngine.Vector3 localPos = new UnityEngine.Vector3(_rectTransform.anchoredPosition3D.x, y, _rectTransform.anchoredPosition3D.z);
		System.Collections.Hashtable animTable = MHTween.TableSet5(localPos, 0.05f, true, GoEaseType.easeLinearTween);
		MHTween.Do(targetGo, TweenAction.MoveTo, animTable, null, GameTools.CreateCallback(delegate
		{
			Reposition2();
		}));
	}

	public void Reposition2()
	{
		float y = 0f;
		y = ((YPData.resolutionSet != Resolution.W3H4) ? 377f : 433f);
		UnityEngine.Vector3 localPos = new UnityEngine.Vector3(_rectTransform.anchoredPosition3D.x, y, _rectTransform.anchoredPosition3D.z);
		System.Collections.Hashtable animTable = MHTween.TableSet5(localPos, 0.4f, true, GoEaseType.EaseInOutBack);
		MHTween.Do(targetGo, TweenAction.MoveTo, animTable);
	}

	public void Reset()
	{
		UnityEngine.Vector3 localPos = UnityEngine.Vector3.zero;
		// W3H4 returns to the cached _orgPos, while other resolutions use x and z of zero and a y
		// 55 above the start. The completion callback deactivates targetGo, which OnDrag
		// reactivates on the next drag.
		localPos = ((YPData.resolutionSet == Resolution.W3H4) ? _orgPos : new UnityEngine.Vector3(0f, _orgPos.y + 55f, 0f));
		System.Collections.Hashtable animTable = MHTween.TableSet5(localPos, 0.4f, true, GoEaseType.EaseOutBack);
		MHTween.Do(targetGo, TweenAction.MoveTo, animTable, null, GameTools.CreateCallback(delegate
		{
			targetGo.SetActive(false);
		}));
	}
}
