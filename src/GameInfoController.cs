/*
 * Fills a game-info panel with translated title and body text for an id, and shows its content
 * only while the menu is on the _subInfoDepth2 view, checked each frame.
 */
using UnityEngine;

public class GameInfoController : MonoBehaviour
{
	private static GameInfoController _instance;

	public GameObject content;
	public UILabel titleLabel;
	public UILabel contentLabel;
	public UIScrollView scrollView;

	public static GameInfoController GetInstance()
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

	public void Init(string id)
	{
		// An id of 3 looks up LABEL_GAMEINFO_TITLE_3; a missing key shows the key itself.
		titleLabel.text = LM.Text("LABEL_GAMEINFO_TITLE_" + id, TranslationTable.MCSV);
		contentLabel.text = LM.Text("LABEL_GAMEINFO_CONTENT_" + id, TranslationTable.MCSV);
		scrollView.ResetPosition();
	}

	void Update()
	{
		bool isShow = MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent._subInfoDepth2;
		if (content.activeSelf != isShow)
		{
			content.SetActive(isShow);
		}
	}
}
