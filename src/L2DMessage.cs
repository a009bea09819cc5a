/*
 * Shows a pop-up message about Live2D rewards. Show records the start time and picks a random
 * text, Close hides it, and a click opens the Live2D view when a manager exists.
 */
using UnityEngine;

public class L2DMessage : BaseSingleton<L2DMessage>
{
	public UILabel message;

	public UISprite messageFrame;

	public GameObject content;

	private float showTime = 3f;

	private float hideTime = 10f;

	private float startShowTime;

	public bool isShowing;

	public bool shownOnce;

	private bool isFadeOut;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Show()
	{
		isShowing = true;
		isFadeOut = false;
		startShowTime = Time.time;
		// The integer Random.Range excludes its upper bound, so the key suffix is 1 or 2.
		message.text = LM.Text("LABEL_L2D_REWARD_READY_" + Random.Range(1, 3), TranslationTable.MCSV);
		content.SetActive(true);
	}

	public void Close()
	{
		content.SetActive(false);
		isShowing = false;
	}

	public void OnClicked()
	{
		if (Live2DManager.GetInstance() != null)
		{
			Live2DManager.GetInstance().Show();
		}
	}

	public void StartTweenScale()
	{
	}
}
