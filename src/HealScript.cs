/*
 * Drives one heal icon on a canvas. Init resets it and pops it in at 0.6 scale, Upgrade raises a
 * state counter by 20 and grows the icon through three size tiers, and SetPos, MoveIn and MoveOut
 * slide it between an on-screen spot and the canvas edge on the chosen side. Init must run before
 * SetPos or the moves, since they read the canvas size it stores. All scaling and sliding uses Go
 * tweens.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HealScript : MonoBehaviour
{
	public int CurrentState
	{
		get
		{
			return this._currentState;
		}
	}

	public int CurrentSide
	{
		get
		{
			return this._currentSide;
		}
	}

	public int CurrentRow
	{
		get
		{
			return this._currentRow;
		}
	}

	public void Init(RectTransform rtCanvas)
	{
		// Size tier 0 matches the 0.6 scale tweened below.
		this._currentState = 30;
		this._currentSize = 0;
		this.rt.localScale = Vector2.zero;
		this._rtCanvas = rtCanvas;
		Color color = this.image.color;
		color.a = 1f;
		this.image.color = color;
		Go.to(base.transform, 0.5f, new GoTweenConfig().scale(new Vector2(0.6f, 0.6f), false).setEaseType(GoEaseType.BackOut));
	}

	public void Upgrade()
	{
		if (this._currentState >= 100)
		{
			return;
		}
		// Starting at 30, upgrades give 50 (tier 0), 70 and 90 (tier 1), then 110 (tier 2), after
		// which the check above makes Upgrade do nothing.
		this._currentState += 20;
		int num;
		if (this._currentState < 70)
		{
			num = 0;
		}
		else if (this._currentState < 100)
		{
			num = 1;
		}
		else
		{
			num = 2;
		}
		// Only a change of tier starts a scale tween; tiers 0, 1 and 2 map to scales 0.6, 0.8 and
		// 1.
		if (num != this._currentSize)
		{
			int num2 = num;
			if (num2 != 0)
			{
				if (num2 != 1)
				{
					if (num2 == 2)
					{
						Go.to(base.transform, 0.5f, new GoTweenConfig().scale(Vector2.one, false).setEaseType(GoEaseType.BackOut));
					}
				}
				else
				{
					Go.to(base.transform, 0.5f, new GoTweenConfig().scale(new Vector2(0.8f, 0.8f), false).setEaseType(GoEaseType.BackOut));
				}
			}
			else
			{
				Go.to(base.transform, 0.5f, new GoTweenConfig().scale(new Vector2(0.6f, 0.6f), false).setEaseType(GoEaseType.BackOut));
			}
		}
		this._currentSize = num;
	}

	public void SetPos(int side, int row, bool stateIn)
	{
		this._currentSide = side;
		this._currentRow = row;
		this._stateIn = stateIn;
		if (side == 0)
		{
			// Side 0 is the left edge: the in position is one sixth of the width inside the edge
			// and the out position is the edge itself, while rows step 70 units up from y = -355.
			// With width 1200 and row 2, in is (-400, -215) and out is (-600, -215).
			this._stateInPos = new Vector2(-this._rtCanvas.sizeDelta.x / 2f + this._rtCanvas.sizeDelta.x / 6f, (float)(-355 + row * 70));
			this._stateOutPos = new Vector2(-this._rtCanvas.sizeDelta.x / 2f, (float)(-355 + row * 70));
		}
		else
		{
			this._stateInPos = new Vector2(this._rtCanvas.sizeDelta.x / 2f - this._rtCanvas.sizeDelta.x / 6f, (float)(-355 + row * 70));
			this._stateOutPos = new Vector2(this._rtCanvas.sizeDelta.x / 2f, (float)(-355 + row * 70));
		}
		// Placement here is immediate, with no tween.
		if (stateIn)
		{
			this.rt.anchoredPosition = this._stateInPos;
		}
		else
		{
			this.rt.anchoredPosition = this._stateOutPos;
		}
	}

	public void MoveIn()
	{
		if (this._currentSide == 0)
		{
			// Same x as the in position from SetPos, but the current y is kept rather than
			// recomputed from the row.
			Go.to(this.rt, 0.3f, new GoTweenConfig().anchoredPosition(new Vector2(-this._rtCanvas.sizeDelta.x / 2f + this._rtCanvas.sizeDelta.x / 6f, this.rt.anchoredPosition.y), false).setEaseType(GoEaseType.BackOut));
		}
		else
		{
			Go.to(this.rt, 0.3f, new GoTweenConfig().anchoredPosition(new Vector2(this._rtCanvas.sizeDelta.x / 2f - this._rtCanvas.sizeDelta.x / 6f, this.rt.anchoredPosition.y), false).setEaseType(GoEaseType.BackOut));
		}
		this._stateIn = true;
	}

	public void MoveOut()
	{
		if (this._currentSide == 0)
		{
			// BackIn pulls back briefly before leaving, the reverse of the BackOut used to move
			// in.
			Go.to(this.rt, 0.3f, new GoTweenConfig().anchoredPosition(new Vector2(-this._rtCanvas.sizeDelta.x / 2f, this.rt.anchoredPosition.y), false).setEaseType(GoEaseType.BackIn));
		}
		else
		{
			Go.to(this.rt, 0.3f, new GoTweenConfig().anchoredPosition(new Vector2(this._rtCanvas.sizeDelta.x / 2f, this.rt.anchoredPosition.y), false).setEaseType(GoEaseType.BackIn));
		}
		this._stateIn = false;
	}

	private IEnumerator _FadeOut()
	{
		// Alpha drops by deltaTime/0.3 per frame, so a full fade takes about 0.3 seconds; the last
		// step can leave alpha slightly below zero.
		while (this.image.color.a > 0f)
		{
			Color c = this.image.color;
			c.a -= Time.deltaTime / 0.3f;
			this.image.color = c;
			yield return 1;
		}
		yield break;
	}

	private int _currentState;

	/// <summary>
	/// Tier 0 to 2 derived from _currentState, kept so Upgrade only tweens when the tier changes.
	/// </summary>
	private int _currentSize;

	public RectTransform rt;

	/// <summary>
	/// Set by Init; its sizeDelta gives every x position.
	/// </summary>
	private RectTransform _rtCanvas;

	public Image image;

	private int _currentSide;

	private int _currentRow;

	private bool _stateIn;

	private Vector2 _stateInPos;

	private Vector2 _stateOutPos;

	private int _currentTouch;
}
