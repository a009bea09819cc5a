/*
 * Pause and quit screen for a battle. The static instance is registered in Awake and cleared in
 * OnDestroy. Opening the menu sets the BattleController pause flag and a time scale of 0, and
 * fills the drop counters; closing undoes both. QuitGame closes the menu first so time runs again
 * before the battle quits.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseMenuController : MonoBehaviour
{
	public GameObject goPausePanel;
	public UIWidget pauseContainer;
	public UIRoot pauseRoot;
	public UITexture screenShot;
	public UISprite spriteMaskH;
	public UILabel[] dropCardLabels;
	public UILabel dropItemLabel;

	public List<int> dropCardList = new List<int>();
	public Dictionary<int, int> dropItemDic = new Dictionary<int, int>();

	private static PauseMenuController _instance;

	public static PauseMenuController GetInstance()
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
		goPausePanel.SetActive(false);
		spriteMaskH.gameObject.SetActive(false);
		screenShot.gameObject.SetActive(false);
	}

	public void OpenPauseMenu()
	{
		BaseSingleton<BattleController>.GetInstance().isGamePause = true;
		Time.timeScale = 0f;
		// Label i shows how many dropped cards have grade i, e.g. dropCardList {0, 2, 2} gives
		// label 2 the text "2".
		for (int i = 0; i < dropCardLabels.Length; i++)
		{
			int grade = i;
			dropCardLabels[i].text = dropCardList.FindAll(g => g == grade).Count.ToString();
		}
		// The item label shows the total amount summed over all item ids, not the number of
		// distinct items.
		int items = 0;
		foreach (int amount in dropItemDic.Values)
			items += amount;
		dropItemLabel.text = items.ToString();
		goPausePanel.SetActive(true);
	}

	public void ClosePauseMenu()
	{
		goPausePanel.SetActive(false);
		Time.timeScale = 1f;
		BaseSingleton<BattleController>.GetInstance().isGamePause = false;
	}

	// "true": from the pause menu, "false": from the game-over dialog
	public void OpenConfirmQuitDialog(string isPauseMenu)
	{
		// bool.Parse accepts only "true" or "false" in any letter case, and throws on any other
		// text.
		bool fromPauseMenu = bool.Parse(isPauseMenu);
		DialogManager.GetInstance().ShowMessageDialog(LM.Text("DIALOG_QUIT_BATTLE_TITLE", TranslationTable.MCSV), LM.Text("DIALOG_QUIT_BATTLE_CONTENT", TranslationTable.MCSV),
			GameTools.CreateCallback(() => QuitGame(fromPauseMenu)),
			GameTools.CreateCallback(() =>
			{
				// Cancelling from the game-over dialog returns to the revive dialog; cancelling
				// from the pause menu just closes the dialog.
				if (!fromPauseMenu)
					BaseSingleton<Battle2DGui>.GetInstance().ShowReviveDialog();
			}),
			DialogButtonType.TwoButtons);
	}

	public void QuitGame(bool isPauseMenu)
	{
		ClosePauseMenu();
		BaseSingleton<BattleController>.GetInstance().QuitBattle(isPauseMenu);
	}

	public void HideLive2D()
	{
		goPausePanel.SetActive(true);
	}
}
