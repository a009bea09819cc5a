/*
 * Scrolls the localized credits upward while the Credits view is open, and starts them over once
 * they pass the top of the panel.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour
{
	private static CreditsController _instance;

	public GameObject content;
	public UILabel creditsLabel;
	public UIPanel panel;
	public float speed = 60f;

	public static CreditsController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	// the page is set up from the settings menu (Init) or shifted to from the social page
	void Start()
	{
		Init();
	}

	public void Init()
	{
		creditsLabel.text = LM.Text("LABEL_CREDITS_CONTENT", TranslationTable.MCSV);
		_Restart();
	}

	void _Restart()
	{
		creditsLabel.transform.localPosition = new Vector3(0f, -panel.height * 0.5f, 0f);
	}

	void Update()
	{
		bool isShow = MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Credits;
		if (content.activeSelf != isShow)
		{
			content.SetActive(isShow);
		}
		// When the view is hidden, the scroll pauses and keeps its position.
		if (!isShow)
		{
			return;
		}
		creditsLabel.transform.localPosition += new Vector3(0f, speed * Time.deltaTime, 0f);
		// With a panel height of 600 and a label height of 2000, the label starts at -300 and
		// restarts once it passes 2300, which takes about 43 seconds at speed 60.
		if (creditsLabel.transform.localPosition.y - creditsLabel.height > panel.height * 0.5f)
		{
			_Restart();
		}
	}
}
