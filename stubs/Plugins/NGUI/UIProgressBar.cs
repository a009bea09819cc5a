// NGUI replacement: UIProgressBar, a 0-1 value (snapped to numberOfSteps) shown by a foreground widget; fires onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public int numberOfSteps;

	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }

	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }

	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before == this.value) return;
			ForceUpdate();
			if (current != null) return;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	public float alpha
	{
		get { return mFG != null ? mFG.alpha : mBG != null ? mBG.alpha : 1f; }
		set { if (mFG != null) mFG.alpha = value; if (mBG != null) mBG.alpha = value; }
	}

	// Shows the value: a filled foreground sprite fills to it.
	public virtual void ForceUpdate()
	{
		// Other foreground widgets are left as they are; NGUI's bar also resizes them and moves
		// its thumb along the fill direction.
		UIBasicSprite sp = mFG as UIBasicSprite;
		if (sp != null && sp.type == UIBasicSprite.Type.Filled) sp.fillAmount = value;
	}
}
