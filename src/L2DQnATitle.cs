/*
 * Fades this label between white and yellow as a title opens or closes, and num, if set, copies
 * each step's color.
 */
using UnityEngine;

[RequireComponent (typeof(UILabel))]
public class L2DQnATitle : MonoBehaviour {
	public enum categoryType { important = 1 }

	public UILabel label;


	public UILabel num;


	public bool isOpened = false;


	/// <summary>
	/// Snaps straight to white with no fade, and num keeps its color.
	/// </summary>
	public void LeaveQA(){

		isOpened = false;

		GetComponent<UILabel>().color = Color.white;

	}

	public void SubQOpen() {
		if (!isOpened)
		{	
			isOpened = true;
			TitleEffect (true);
		}
	}

	public void SubQClose() {
		if (isOpened)
		{
			isOpened = false;
			TitleEffect (false);
		}
	}


	/// <summary>
	/// Averages the per-channel InverseLerp of the current color between the two ends, so a fade
	/// reversed mid-way resumes part-way through its 0.2 s timer; opening from plain white gives 0
	/// and a full fade.
	/// </summary>
	public void TitleEffect(bool yellow) {
		label = GetComponent<UILabel> ();
		Color cFrom = yellow ? Color.white : Color.yellow;
		Color cTo = yellow ? Color.yellow : Color.white;
		Color cNow = label.color;
		if (cNow.Equals (cTo)) {
			return;
		}
		float percent = (
			Mathf.InverseLerp(cFrom.r, cTo.r, cNow.r) +
			Mathf.InverseLerp(cFrom.g, cTo.g, cNow.g) +
			Mathf.InverseLerp(cFrom.b, cTo.b, cNow.b) +
			Mathf.InverseLerp(cFrom.a, cTo.a, cNow.a)) / 4;
		if(percent.CompareTo(1f)<0)
		{
			EasyTimer.External (gameObject, false).SetDuration (0.2f).SetPercent (percent).SetOnProcess (caller =>
			{
				label.color = Color.Lerp (cFrom, cTo, caller.percentage);
				if (num != null)
				{
					num.color = label.color;
				}
			}).Call ();
		}
	}
	
	
}
