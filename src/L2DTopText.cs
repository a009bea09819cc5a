/*
 * Shows a localized line in a scrollable text box by picking a random key from a per-stage list
 * and revealing it with a fade-in type effect. Start fills in unset references by child path and
 * hooks drags to OnDrag. RandomWelcomeText picks the key, GetWelcomeText builds the string, and
 * SetText lays it out and runs the effect. The effect's callbacks call LabelPivot, which centers
 * short text or top-aligns and scrolls long text.
 */
using UnityEngine;

public class L2DTopText : MonoBehaviour {

	public L2DIntStage stage = L2DIntStage.RegularReward;

	public UISprite frame;
	public UIPanel panel;
	public UILabel label;
	public UIScrollView scrollView;
	public UIScrollBar scrollBar;

	public bool forcePivotMiddle;

	public string[] welcomeRR = new string[]{ "LABEL_L2D_RR_READY_1", "LABEL_L2D_RR_READY_2", "LABEL_L2D_RR_READY_3"};
	public string[] welcomeInvBeginner = new string[]{ "LABEL_L2D_INV_BEGINNER_1", "LABEL_L2D_INV_BEGINNER_2", "LABEL_L2D_INV_BEGINNER_3"
															, "LABEL_L2D_INV_BEGINNER_4", "LABEL_L2D_INV_BEGINNER_5", "LABEL_L2D_INV_BEGINNER_6"
															, "LABEL_L2D_INV_BEGINNER_7", "LABEL_L2D_INV_BEGINNER_8", "LABEL_L2D_INV_BEGINNER_9"
															, "LABEL_L2D_INV_BEGINNER_10", "LABEL_L2D_INV_BEGINNER_11"};
	public string[] welcomeInv = new string[]{ "LABEL_L2D_INV_1", "LABEL_L2D_INV_2", "LABEL_L2D_INV_3"
												, "LABEL_L2D_INV_4", "LABEL_L2D_INV_5", "LABEL_L2D_INV_6"
												, "LABEL_L2D_INV_7", "LABEL_L2D_INV_8", "LABEL_L2D_INV_9"
												, "LABEL_L2D_INV_10" };
	public string[] welcomeQA = new string[]{ "LABEL_L2D_QA_1", "LABEL_L2D_QA_2", "LABEL_L2D_QA_3"};
	public string[] emptyQA = new string[]{ "LABEL_L2D_QA_COMANS_01", "LABEL_L2D_QA_COMANS_02", "LABEL_L2D_QA_COMANS_03"};

	/// <summary>
	/// Goes through string.Format into the next text GetWelcomeText builds and is then cleared, so
	/// it must be set before each call that needs it.
	/// </summary>
	public string formatParams = string.Empty;

	int _LastWelcome = 0;
	int _counter = 0;


	// Use this for initialization
	void Start () {

		if (panel == null)
		{
			panel = transform.PathComponent<UIPanel>("Text Area");
		}
		if (label == null)
		{
			label = transform.PathComponent<UILabel>("Text Area", "TextContents");
		}
		if (scrollBar == null)
		{
			scrollBar = transform.PathComponent<UIScrollBar>("ScrollBar", "Scroll Bar");
		}
		if (scrollView == null)
		{
			scrollView = panel.GetComponent<UIScrollView>();
		}
		if (frame == null)
		{
			frame = transform.PathComponent<UISprite>("Frame");			
		}

		UIWidget widget = scrollBar.GetComponent<UIWidget>();
		// Pins the scroll bar to the panel's right edge, with its left side on the edge, its right
		// side 6 units beyond, and the panel's full height.
		if (widget != null)
		{
			widget.leftAnchor.target = panel.transform;
			widget.rightAnchor.target = panel.transform;
			widget.bottomAnchor.target = panel.transform;
			widget.topAnchor.target = panel.transform;
			
			widget.leftAnchor.Set(1f, 0f);
			widget.rightAnchor.Set(1f, 6f);
			widget.bottomAnchor.Set(0f, 0f);
			widget.topAnchor.Set(1f, 0f);
		}

		// Starting a drag calls OnDrag, which replaces the partly revealed text with the full
		// text.
		scrollView.onDragStarted = OnDrag;
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void PageIn()
	{		
		if (label != null)
		{
			label.text = string.Empty;
		}
		_counter = 0;
	}


	/// <summary>
	/// Restores the built-in key lists when an inspector array is null or empty.
	/// </summary>
	void InitWelcomeText(){
		if (welcomeRR == null || welcomeRR.Length <= 0) {
			welcomeRR = new string[]{ "LABEL_L2D_RR_READY_1", "LABEL_L2D_RR_READY_2", "LABEL_L2D_RR_READY_3"};
		}
		if (welcomeInvBeginner == null || welcomeInvBeginner.Length <= 0) {
			welcomeInvBeginner = new string[]{ "LABEL_L2D_INV_BEGINNER_1", "LABEL_L2D_INV_BEGINNER_2", "LABEL_L2D_INV_BEGINNER_3"
				, "LABEL_L2D_INV_BEGINNER_4", "LABEL_L2D_INV_BEGINNER_5", "LABEL_L2D_INV_BEGINNER_6"
				, "LABEL_L2D_INV_BEGINNER_7", "LABEL_L2D_INV_BEGINNER_8", "LABEL_L2D_INV_BEGINNER_9"
				, "LABEL_L2D_INV_BEGINNER_10", "LABEL_L2D_INV_BEGINNER_11"};
		}
		if (welcomeInv == null || welcomeInv.Length <= 0) {
			welcomeInv = new string[]{ "LABEL_L2D_INV_1", "LABEL_L2D_INV_2", "LABEL_L2D_INV_3"
				, "LABEL_L2D_INV_4", "LABEL_L2D_INV_5", "LABEL_L2D_INV_6"
				, "LABEL_L2D_INV_7", "LABEL_L2D_INV_8", "LABEL_L2D_INV_9"
				, "LABEL_L2D_INV_10" };
		}
		if (welcomeQA == null || welcomeQA.Length <= 0) {
			welcomeQA = new string[]{ "LABEL_L2D_QA_1", "LABEL_L2D_QA_2", "LABEL_L2D_QA_3"};
		}
		if (emptyQA == null || emptyQA.Length <= 0) {
			emptyQA = new string[]{ "LABEL_L2D_QA_COMANS_01", "LABEL_L2D_QA_COMANS_02", "LABEL_L2D_QA_COMANS_03"};
		}
	}

	/// <summary>
	/// Stages other than these three get an empty array, which RandomWelcomeText shows as empty
	/// text.
	/// </summary>
	string[] GetWelcomeList(L2DIntStage stage)
	{
		InitWelcomeText ();
		switch (stage) {
		case L2DIntStage.RegularReward:
			return welcomeRR;
		case L2DIntStage.ItemSystem:
			return welcomeInv;
		case L2DIntStage.QnA:
			return welcomeQA;
		}
		return new string[]{ };
	}

	/// <summary>
	/// Uses the current stage's list when none is given or idx is past its end. An index still out
	/// of range yields an empty string, but _LastWelcome is set to idx either way.
	/// </summary>
	public string GetWelcomeText(int idx = 0, string[] list = null)
	{
		if (list == null || list.Length <= idx)
		{
			list = GetWelcomeList(stage);
		}
		_LastWelcome = idx;
		string rtn = string.Empty;
		if (idx >= 0 && idx < list.Length) {
			if (string.IsNullOrEmpty (formatParams)) {
				rtn = LM.Text (list [idx], TranslationTable.MCSV);
			} else {
				rtn = string.Format (LM.Text (list [idx], TranslationTable.MCSV), formatParams);
			}
		}
		formatParams = string.Empty;
		return rtn;
	}

	public void RandomWelcomeText(L2DIntStage stage)
	{
		this.stage = stage;
		RandomWelcomeText ();
	}

	public void RandomWelcomeText()
	{
		if (label == null)
		{
			label = transform.PathComponent<UILabel>("Text Area", "TextContents");
		}
		if (label == null)
		{
			return;
		}
		string[] list = GetWelcomeList (stage);
		if (list == null || list.Length <= 0) {
			label.text = string.Empty;
			return;
		}
		RandomWelcomeText (list);
	}

	public void RandomWelcomeText(string[] list)
	{
		// Steps the index by a random prime larger than the list length; for lengths of 2 or more
		// such a prime is never a multiple of the length, so the next key always differs from the
		// last. With 3 keys the primes start at 5, and from index 0 a pick of 7 gives (0 + 7) % 3
		// = 1.
		int[] primeNumber = new int[]{3,5,7,11,13,17,19,23,29,31,37,41,43,47,53,59,61,67,71,73,79,83,89,97};
		int minP = 0;
		while (primeNumber [minP] <= list.Length) {
			minP++;
		}
		if (panel == null)
		{
			panel = label.GetComponentInParent<UIPanel>();
		}
		// The panel is hidden while its anchors are recomputed and shown again below; after that
		// its anchors update only on start.
		if (panel != null)
		{
			panel.alpha = 0;
			panel.UpdateAnchors();
			panel.updateAnchors = UIRect.AnchorUpdate.OnStart;
		}
		int rdm = (_LastWelcome + primeNumber[UnityEngine.Random.Range(minP, primeNumber.Length)]) % list.Length;
		_LastWelcome = rdm;
		if (scrollBar == null)
		{
			scrollBar = transform.PathComponent<UIScrollBar>("ScrollBar");
		}
		if (scrollBar != null)
		{
			scrollBar.value = 0;
		}
		panel.alpha = 1;
		label.gameObject.SetActive(true);
		label.UpdateAnchors();
		label.updateAnchors = UIRect.AnchorUpdate.OnStart;
		SetText(GetWelcomeText(_LastWelcome, list));
	}

	/// <summary>
	/// ResizeHeight and ProcessText give the label its printed size at once, which LabelPivot
	/// compares with the panel height.
	/// </summary>
	public void SetText(string text)
	{
		label.UpdateAnchors ();
		label.overflowMethod = UILabel.Overflow.ResizeHeight;
		label.text = text;
		label.ProcessText ();
		// LabelPivot runs on every effect callback, and forcePivotMiddle is cleared only when the
		// effect finishes, so it applies to one text.
		EasyTypeEffect.ByFadeIn (label, text, float.NaN, delegate(EasyTypeEffect caller) {
			LabelPivot();
			if (caller.IsFinish)
			{
				forcePivotMiddle = false;
			}
		});
		_counter ++;
	}

	/// <summary>
	/// Needs a TweenPosition on this object; the tween is rewound but not played.
	/// </summary>
	public TweenPosition ResetTextPositionTween()
	{
		TweenPosition tween = GetComponent<TweenPosition>();
		tween.ResetToBeginning();
		return tween;
	}

	[ContextMenu("LabelPivot")]
	public void LabelPivot()
	{
		// Text taller than the panel is top-aligned, and moving the bar to 1 and back to 0 before
		// forcing an update puts the view at the top even if the bar already read 0. Shorter text,
		// or any text while forcePivotMiddle is set, is centered.
		if (!forcePivotMiddle)
		{
			Vector2 size = label.printedSize;
			if (size.y.CompareTo(panel.height) > 0)
			{
				label.pivot = UIWidget.Pivot.Top;
				scrollBar.value = 1;
				scrollBar.value = 0;
				scrollBar.ForceUpdate();
				scrollView.UpdatePosition(true);
				return;
			}
		}
		label.pivot = UIWidget.Pivot.Center;
	}

	[ContextMenu("Sim OnDrag")]
	public void OnDrag()
	{
		// While a type effect is attached, stops it, puts its full original text on the label and
		// removes the component, so later drags change nothing.
		EasyTypeEffect effect = label.GetComponent<EasyTypeEffect> ();
		if(effect !=null )
		{
			effect.enabled = false;
			effect.StopAllCoroutines();
			label.useOriginalNGUI = false;
			label.text = effect.original;
			Destroy(effect);
		}
	}
}
