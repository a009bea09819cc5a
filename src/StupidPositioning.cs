/*
 * Moves its transform to one of four preset local positions, chosen by screen aspect ratio. This
 * happens at Start, on OnEnable and/or every Update, as the flags select.
 */
using UnityEngine;

public class StupidPositioning : MonoBehaviour 
{
	[Header("When?")]
	public bool onStart;
	public bool onEnbale;
	public bool onUpdate;

	public Resolution resolution = Resolution.None;
	[Header("9:16")] public Vector3 W9H16 = Vector3.zero;
	[Header("10:16")] public Vector3 W10H16 = Vector3.zero;
	[Header("2:3")] public Vector3 W2H3 = Vector3.zero;
	[Header("3:4")] public Vector3 W3H4 = Vector3.zero;

	public static Resolution StupidGetResolution()
	{
		float resulotion = GameMaths.GetRealResolutionRatio ();

		// CompareTo(x) <= 0 means the ratio is at most x. For example, a ratio of 0.6 fails the
		// first test and stops at the second, giving W10H16.
		if (resulotion.CompareTo (0.59375f) <= 0) return Resolution.W9H16;
		if (resulotion.CompareTo (0.64585f) <= 0) return Resolution.W10H16;
		if (resulotion.CompareTo (0.70835f) <= 0) return Resolution.W2H3;
		return Resolution.W3H4;
	}

	void Start () 
	{
		if (onStart) Check ();
	}

	void Update () {
		if (onUpdate) Check ();
	}

	void OnEnable () {
		if (onEnbale) Check ();
	}

	[ContextMenu ("Check")]
	public void Check () {
		// None means detect; the detected value is stored, so later calls reuse it, and a value
		// set in the Inspector skips detection.
		if (resolution == Resolution.None) resolution = StupidGetResolution ();
			
		switch (resolution) 
		{
		case (Resolution.W9H16):
			transform.localPosition = W9H16;
			break;
		case (Resolution.W10H16):
			transform.localPosition = W10H16;
			break;
		case (Resolution.W2H3):
			transform.localPosition = W2H3;
			break;
		case (Resolution.W3H4):
			transform.localPosition = W3H4;
			break;
		}
	}
}
