/*
 * Runs the entry flow. A player with a stored uid is logged in silently, while one without sees
 * the registration panel with a name field and starter buttons. Both paths end in _OnLogin, which
 * hides the panel and starts a coroutine. The coroutine waits for monster data and the asset
 * bundle update, then either enters the first floor for a new player or starts the game. The
 * static instance lives from Awake until this object's own OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class LandingSceneController : MonoBehaviour
{
	private static LandingSceneController _instance;

	public GameObject goRegister;
	public UIInput nameInput;
	public SimpleButton[] starterButtons;
	public int[] starterMonsterIds;

	private bool _isNewPlayer;

	public static LandingSceneController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		goRegister.SetActive(false);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void OnEnter()
	{
		// Missing credentials fall back to a guest login type and the device identifier as token,
		// before any call is made.
		if (string.IsNullOrEmpty(YPData.userData.loginType))
		{
			YPData.userData.loginType = "guest";
		}
		if (string.IsNullOrEmpty(YPData.userData.loginToken))
		{
			YPData.userData.loginToken = SystemInfo.deviceUniqueIdentifier;
		}
		if (!string.IsNullOrEmpty(YPData.userData.uid))
		{
			APICallHelper.Login(API.Mode.FORCE_SLIENT, _OnLogin);
		}
		else
		{
			_ShowRegister();
		}
	}

	void _ShowRegister()
	{
		goRegister.SetActive(true);
		for (int i = 0; i < starterButtons.Length; i++)
		{
			// Each button is bound to the monster id at the same index, so starterMonsterIds needs
			// at least as many entries as starterButtons.
			starterButtons[i].Init(new SimpleCallback(new CallbackData<int>(_SelectStarter, starterMonsterIds[i])));
		}
	}

	void _SelectStarter(int monsterId)
	{
		string name = nameInput.value.Trim();
		if (name.Length == 0)
		{
			// An empty name opens an input dialog. A non-blank answer re-enters this method with
			// the same monster id; a blank one just closes the dialog.
			DialogManager.GetInstance().ShowInputDialog(LM.Text("LABEL_REGISTER_DIALOG_TITLE", TranslationTable.MCSV), string.Empty, delegate(string input)
			{
				DialogManager.GetInstance().CloseDialog();
				nameInput.value = input;
				if (input.Trim().Length > 0)
				{
					_SelectStarter(monsterId);
				}
			});
			return;
		}
		DialogManager.GetInstance().ShowRegisterDialog(name, monsterId, delegate
		{
			DialogManager.GetInstance().CloseDialog();
			YPData.userData.uid = string.Empty;
			APICallHelper.Register(name, monsterId, API.Mode.FORCE_SLIENT, delegate(ReturnJSONData.LoginData loginData)
			{
				// Set before _OnLogin so the download coroutine takes the new-player branch.
				_isNewPlayer = true;
				_OnLogin(loginData);
			});
		});
	}

	void _OnLogin(ReturnJSONData.LoginData loginData)
	{
		goRegister.SetActive(false);
		StartCoroutine(_DownloadAndStart());
	}

	IEnumerator _DownloadAndStart()
	{
		// Polls once per frame, first for monster data and then for the bundle update, before
		// choosing how to start.
		while (MonsterDB.isLoadingData)
		{
			yield return null;
		}
		ABLoader loader = ABLoader.GetInstance();
		loader.UpdateAssetsBundle();
		while (loader.isLoading || loader.isDownloading)
		{
			yield return null;
		}
		if (_isNewPlayer)
		{
			APICallHelper.FloorEnterForReg(delegate(ReturnJSONData.FloorEnterReturnData rtnData)
			{
				DialogManager.GetInstance().KillAllDialogs();
				// the guide lent for the first floor (helperUid 1): a resumed floor takes the helper's card into it
				YPData.curFriendData = new FriendData { friendId = "1" };
				Restore.GetInstance().EnterFloor();
				YPData.gameState = GameState.Battling;
				GameManager.LoadScene("LoadingScene");
			});
		}
		else
		{
			GameManager.GetInstance().StartGame();
		}
	}
}
