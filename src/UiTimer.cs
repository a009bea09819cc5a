/*
 * Drives a timer display through one scene instance. Init records the resting position and bar
 * colour and resets to a hidden, full, covered state with no eliminate bar or skill icons. The
 * other methods set the fill, label, cover, eliminate bar and icons, time-stop tint and bonus
 * effect. Init must run before ShakeCover and EndTimeStopMode, which return to the position and
 * colour it stored.
 */
using System.Collections;
using UnityEngine;

public class UiTimer : MonoBehaviour
{
	public UIWidget timerWidget;
	public UISprite timerBar;
	public UILabel timerLabel;
	public GameObject goCover;
	public GameObject goEliminateTimer;
	public UISprite eliminateTimerBar;
	public UISprite[] skillIcons;
	public GameObject goTimeBonusEffect;
	public Color timeStopColor = new Color(0.4f, 0.7f, 1f, 1f);

	public BlockType currentBlockType = BlockType.Bronze;

	private Color _barColor = Color.white;
	private Vector3 _orgPos;

	private static UiTimer _instance;

	public static UiTimer GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Init()
	{
		_orgPos = transform.localPosition;
		_barColor = timerBar.color;
		timerWidget.alpha = 0f;
		SetTimerBar(1f);
		CloseCover();
		HideEliminateTimer();
		SetSkillIconActive(-1, false, 0, true);
	}

	public void ShowTimerBar(bool isShow = true, bool isAnimate = true)
	{
		if (isAnimate)
			TweenAlpha.Begin(timerWidget.gameObject, 0.2f, isShow ? 1f : 0f);
		else
			timerWidget.alpha = isShow ? 1f : 0f;
	}

	public void SetTimerBar(float ratio)
	{
		timerBar.fillAmount = Mathf.Clamp01(ratio);
	}

	public void UpdateDragTimer(float time)
	{
		// Negative times show as 0.0, and other values keep one decimal, so 3.14 shows 3.1.
		timerLabel.text = Mathf.Max(0f, time).ToString("0.0");
	}

	public void OpenCover()
	{
		goCover.SetActive(false);
	}

	public void CloseCover()
	{
		goCover.SetActive(true);
	}

	public void ShakeCover()
	{
		// Stopping by name before restarting keeps a second shake from running alongside the
		// first.
		StopCoroutine("_ShakeCo");
		StartCoroutine("_ShakeCo");
	}

	IEnumerator _ShakeCo()
	{
		for (float time = 0f; time < 0.3f; time += Time.deltaTime)
		{
			// The offset radius falls linearly from 6 to 0 across 0.3 s; at 0.15 s it is 3.
			transform.localPosition = _orgPos + (Vector3)(Random.insideUnitCircle * 6f * (1f - time / 0.3f));
			yield return null;
		}
		transform.localPosition = _orgPos;
	}

	#region Eliminate skill
	public void ShowEliminateTimer()
	{
		// currentBlockType is clamped into the colour table, so values past its end use the last
		// colour.
		eliminateTimerBar.color = PublicColor.towerBlockShineColor[Mathf.Clamp((int)currentBlockType, 0, PublicColor.towerBlockShineColor.Length - 1)];
		goEliminateTimer.SetActive(true);
	}

	public void HideEliminateTimer()
	{
		goEliminateTimer.SetActive(false);
	}

	public void SetEliminateTimerBar(float ratio)
	{
		eliminateTimerBar.fillAmount = Mathf.Clamp01(ratio);
	}

	/// <summary>
	/// With isAll set, every icon is shown or hidden and keeps its sprite, and index is ignored;
	/// Init calls it this way with -1. Otherwise only icon index changes, taking the sprite
	/// eliminateicon plus iconId.
	/// </summary>
	public void SetSkillIconActive(int index, bool isActive, int iconId, bool isAll)
	{
		for (int i = 0; i < skillIcons.Length; i++)
		{
			if (isAll || i == index)
			{
				if (!isAll)
					skillIcons[i].spriteName = "eliminateicon" + iconId;
				skillIcons[i].gameObject.SetActive(isActive);
			}
		}
	}
	#endregion

	public void StartTimeStopMode()
	{
		timerBar.color = timeStopColor;
	}

	public void EndTimeStopMode()
	{
		timerBar.color = _barColor;
	}

	public void TimeBonusEffect()
	{
		// Switching off and then on restarts whatever the effect does on activation, even if it
		// was already showing.
		goTimeBonusEffect.SetActive(false);
		goTimeBonusEffect.SetActive(true);
	}

	public Vector3 GetPosition()
	{
		return timerBar.transform.position;
	}
}
