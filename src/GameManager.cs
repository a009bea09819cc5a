using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
	[DllImport("__Internal")]
	static extern void showStatusBar();
	
	[DllImport("__Internal")]
	static extern void hideStatusBar();
	
	public static List<int> lastStageRecordList = new List<int>();
	public static List<bool> lastIsShowStageList = new List<bool>();
	
	public static bool isLogin = false;
	
	public static bool leftApp = false;
	
	private DateTime _offGameTime;
	private DateTime _onGameTime;

	private GameObject _doorObj;
	private GameObject _doorPrefab;
	public bool battleStep;
	
	public GameObject l2dPrefab;
	public void LoadL2DPrefab() {
		if (this.l2dPrefab == null) {
			GameObject go = Resources.Load<GameObject>("Live2D/Live2DManager");
			this.l2dPrefab = UnityEngine.Object.Instantiate(go) as GameObject;
			this.l2dPrefab.transform.parent = this.transform;
			this.l2dPrefab.transform.localPosition = Vector3.zero;
			this.l2dPrefab.transform.localScale = Vector3.one;
		}
	}

	public void UnloadL2DPrefab() {
		if (this.l2dPrefab != null) {
			UnityEngine.Object.Destroy(this.l2dPrefab);
			this.l2dPrefab = null;
		}
	}
	
	private float _timer;
	
	[HideInInspector]
	public string[] allExtLink;
	
	private static GameManager _instance;
	
	private void Awake() {
		if (_instance == null) {
			_instance = this;
			
			if (LuckyDrawACG2016.GetInstance() == null) {
				LogForDontDestroy.GetInstance().DontDestroyOnLoad(this.gameObject);
			}
			LoadL2DPrefab();
			
			allExtLink = new string[] {
				"fb://page/000000000000001",
				"https://www.facebook.com/ExampleGame",
				
				"fb://group/000000000000002",
				"https://www.facebook.com/groups/000000000000002/",
				
				"instagram://user?username=examplegame",
				"http://instagram.com/examplegame",
				
				"http://results.example/stage-result?type=yp_result&floorID=@fid@&score=@score@&rank=@rank@&personal_count=@pcount@&world_count=@wcount@&hash=@hash@",
				
				"fb://page/000000000000003",
				"http://www.facebook.com/examplegame.zh",
				
				"instagram://user?username=examplegame_zh",
				"http://www.instagram.com/examplegame_zh",
				
				"fb://page/000000000000004",
				"http://www.facebook.com/ExampleStudio",
			};
		} else {
			Destroy(this.gameObject);
		}
	}
	
	public static GameManager GetInstance() {
		return _instance;
	}
	
	private void Start() {
		for (int i = 0; i < 7; i++) {
			lastStageRecordList.Add(-1);
			lastIsShowStageList.Add(true);
		}
		
		for (int i = lastIsShowStageList.Count; i < 16; i++) {
			lastStageRecordList.Add(-1);
			lastIsShowStageList.Add(false);
		}
		
		//AntiCheatTools secure player prefs protection type
		AntiCheatTools.ProtectedTypes.PlayerPrefsProtected.sCurrentSecurityType = AntiCheatTools.ProtectedTypes.PlayerPrefsProtected.SecurityType.InternalOnly;

		AntiCheatTools.CheatDetection.CheatDetector.OnDetectAssemblyInjections += OnDetectAssemblyInjections;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectMemoryModification += OnDetectMemoryModification;
	}
	
	private void Update () {
		if (GameUtils.lastScrollingFrameCount < 100) {
			GameUtils.lastScrollingFrameCount++;
		}
		
		_timer += Time.unscaledDeltaTime;
		if (_timer >= 1) {
			StaminaCounting();
			_timer = 0;
		}
	}
	
	void OnDetectAssemblyInjections(System.Object cheatedObject) {
		System.Reflection.Assembly cheatedAssembly = (System.Reflection.Assembly)cheatedObject;

		Debug.LogWarning("A assembly has been injected! The full name of the assembly is : " + cheatedAssembly.FullName);
		if (YPData.userData != null) {
			YPData.userData.CodeInjection = cheatedAssembly.FullName;
		}
	}
	
	void OnDetectMemoryModification(System.Object cheatedObject) {
		LogManager.Log(LogChannel.Report, LogType.Error, cheatedObject.ToString() + " is modified by third party program");
		Debug.Log(cheatedObject.ToString() + " is modified by third party program");
		if (YPData.userData != null) {
			YPData.userData.IsMemoryModified = true;
		}
	}

	public void RestartGame() {
		YPData.gameState = GameState.SplashScreen;
		DialogManager.GetInstance().KillAllDialogs();
		GameManager.LoadScene("LoadingScene2");
	}

	public void StartGame() {
		YPData.gameState = GameState.Started;
		DialogManager.GetInstance().KillAllDialogs();
		GameManager.LoadScene("LoadingScene2");
	}

	public void StartLanding() {
		LandingSceneController landing = LandingSceneController.GetInstance();
		if (landing != null) {
			YPData.gameState = GameState.Started;
			landing.OnEnter();
		}
	}

	public void EndBattle() {
		Watchdog.SetTimer("EndBattle");
		battleStep = true;
		Watchdog.Log("<color=#00fefeff>End battle starts: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");

		SimpleCallback callback = new SimpleCallback(() => {
			StartCoroutine(EndBattleCoroutine());
		});
		
		Watchdog.Log("<color=#00fefeff>Load door starts: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		
		_doorPrefab = Resources.Load<GameObject>("Prefabs/DoorToBattle/DoorToBattle");
		if (_doorPrefab != null) {
			_doorObj = Instantiate(_doorPrefab) as GameObject;
			LogForDontDestroy.GetInstance().DontDestroyOnLoad(_doorObj);
			DoorOperation doorOperation = _doorObj.GetComponent<DoorOperation>();
			doorOperation.camera.enabled = false;
			doorOperation.StartAni(callback);
		}
		Watchdog.Log("<color=#00fefeff>Load door ends: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
	}
	
	private IEnumerator EndBattleCoroutine() {
		Watchdog.Log("<color=#00fefeff>End of door move: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		
		if (Battle2DGui.GetInstance () != null) {
			Battle2DGui.GetInstance().transform.parent.gameObject.SetActive(false);
		}
		Watchdog.Log("<color=#00fefeff>start RoundTimeController.GetInstance().Destroy(): " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		RoundTimeController.GetInstance().Destroy();
		Watchdog.Log("<color=#00fefeff>start Resources.UnloadUnusedAssets(): " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		Watchdog.Log("<color=#00fefeff>start ResourcesManager.GetInstance().ClearAllBgmFromDic(): " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		ResourcesManager.GetInstance().ClearAllBgmFromDic();
		Watchdog.Log("<color=#00fefeff>start BattleEnemyController.GetInstance().UnloadEnemy(): " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		BattleEnemyController.GetInstance().UnloadEnemy();
		Watchdog.Log("<color=#00fefeff>start ResourcesManager.GetInstance().ClearAllBattleSceneFromDic(): " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		ResourcesManager.GetInstance().ClearAllBattleSceneFromDic();
		
		Watchdog.Log("<color=#00fefeff>start YPData.LoadFloorData(): " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");

		Watchdog.Log("<color=#00fefeff>EndBattle: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		YPData.LoadFloorData();
		if (_doorObj != null) {
			_doorObj.GetComponent<DoorOperation>().PreEndAni();
		}
		GetInstance().SetStatusBar(YPData.setting.isShowStatusBar);
		Watchdog.Log("<color=#00ff00ff>------- Start LoadLevel('MenuScene') -------</color>");
		if (YPData.gameState == GameState.WinBattle) {
			GameManager.LoadScene("LoadingScene2");
		} else {
			GameManager.LoadScene("LoadingScene2");
		}
		
		while (MenuSceneSingleton<MenuController>.GetInstance() == null) {
			yield return CoroutineReturnHelper.shortWait0010;
		}
		yield return CoroutineReturnHelper.shortWait0100;
		Watchdog.Log("<color=#00fefeff>Restore.GetInstance().isCardLoading " + Restore.GetInstance().isCardLoading + " : " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		while (Restore.GetInstance().isCardLoading) {
			yield return CoroutineReturnHelper.shortWaitEF;
		}
		
		Watchdog.Log("<color=#00fefeff>EndGoToMainMenuTransition: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		if (YPData.gameState != GameState.WinBattle && !YPData.IsCycleFloor()) {
			EndGoToMainMenuTransition();
		}

		while (_doorObj != null) {
			yield return CoroutineReturnHelper.shortWait0010;
		}
	}

	public static void OpenUrl(string url) {
		Application.OpenURL(url);
	}

	public void StaminaCounting() {
		if (YPData.userData == null) {
			return;
		}

		if (YPData.userData.fillStaminaInSecond > 0) {
			--YPData.userData.fillStaminaInSecond;
			YPData.lastFillStaminaInSecond = YPData.userData.fillStaminaInSecond;
		}
		
		if (YPData.userData.stamina != YPData.lastStamina) {
			YPData.lastStamina = YPData.userData.stamina;
			ServerTime.getCurrentDateTime(ref YPData.fullStaminaTime, YPData.userData.fillStaminaInSecond);
			Debug.Log("Time == " + YPData.fullStaminaTime);
			LocalNotificationController.GetInstance().RegNotificationLabel(1, "LABEL_NOTIFICATION_FULL_STAMINA", YPData.fullStaminaTime);
		}
	}
	
	private void OnApplicationPause(bool isPause) {
		leftApp = true;
		
		Debug.Log("OnApplicationPause == " + isPause);
		if (!isPause) {
			GameTools.DoAction(() => {
				if (YPData.setting != null) {
					SetStatusBar(!YPData.setting.isShowStatusBar);
					SetStatusBar(YPData.setting.isShowStatusBar);
				}
			}, 0.1f);
		}

		if (!isPause) {
			if (YPData.userData == null || YPData.userData.fillStaminaInSecond <= 0) {
				return;
			}
			
			Debug.Log("YPData.userData.fillStaminaInSecond1 == " + YPData.userData.fillStaminaInSecond);
			_onGameTime = DateTime.Now;
			int delta = (int)(GameMaths.DateTimeToSecond(_onGameTime) - GameMaths.DateTimeToSecond(_offGameTime));
			Debug.Log("delta == " + delta);
			YPData.userData.fillStaminaInSecond -= delta;
			if (YPData.userData.fillStaminaInSecond <= 0) {
				YPData.userData.fillStaminaInSecond = 0;
			}
			
			if (MenuSceneSingleton<MenuMainController>.GetInstance() != null) {
				MenuSceneSingleton<MenuMainController>.GetInstance().StaminaAnimation(YPData.userData.fillStaminaInSecond);
			}
		} else {
			_offGameTime = DateTime.Now;
			LogManager.SaveReportLog();
		}
		
		Screen.fullScreen = true;
	}
	
    void OnApplicationQuit()
    {
		LogManager.SaveReportLog();
    }
	
	public void SetStatusBar(bool isShow) {
		if (isShow) {
			ApplicationChrome.statusBarState = ApplicationChrome.States.VisibleOverContent;
			ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;
#if UNITY_IPHONE
			showStatusBar();
#endif
		} else {
			ApplicationChrome.statusBarState = ApplicationChrome.States.Hidden;
			ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;
#if UNITY_IPHONE
			hideStatusBar();
#endif
		}
	}
	
	private void _setChildLayer(Transform t, int layer) {
		for (int i = 0; i < t.childCount; i++) {
			Transform childTranform = t.GetChild(i);
			childTranform.gameObject.layer = layer;
			_setChildLayer(childTranform, layer);
		}
	}

	public void StartGoToBattleTransition(SimpleCallback callback = null, SimpleCallback callback2 = null) {
		ResourcesManager.GetInstance().SwitchTextureGroup(true);
		
		MenuSceneSingleton<MenuMainController>.GetInstance().l2DEffectContainer.SetActive(false);
		
		Restore.GetInstance().DeleteData("Parse5");
		Restore.GetInstance().DeleteData("Parse6");
		Restore.GetInstance().EnterFloor();
		
		if (YPData.curFloorData.StoryShowOrder.Contains(0)) {
			int idx = YPData.curFloorData.StoryShowOrder.IndexOf(0);
			if (YPData.curFloorData.Story[idx] != 0 && StoryManager.GetInstance() != null) {
				Restore.GetInstance().AddData("Parse6", "dh#", true);
				Restore.GetInstance().SaveData("Parse6");
				StartCoroutine(_StoryInit(idx, callback, callback2));
			} else {
				ShowDoor(callback, callback2);
			}
		} else {
			ShowDoor(callback, callback2);
		}
	}
	
	private IEnumerator _StoryInit(int idx, SimpleCallback callback, SimpleCallback callback2) {
		while (ResourcesManager.GetInstance().isTextureSwitching) {
			yield return CoroutineReturnHelper.shortWait0010;
		}

		yield return CoroutineReturnHelper.shortWait0050;

		if (DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.LoadingDialog)) {
			DialogManager.GetInstance().CloseDialog();
		}

		StoryManager.GetInstance().InitStory(YPData.curFloorData.Story[idx].ToString(), YPData.curFloorData.StoryShowOrder[idx], YPData.curFloorData.StoryShowPosition[idx], YPData.curFloorData.StoryShowTime[idx], YPData.curFloorData.StoryBgm[idx], callback, callback2);
	}
	
	public void ShowDoor(SimpleCallback callback = null, SimpleCallback callback2 = null) {
		StartCoroutine(_ShowDoor(callback, callback2));
	}
	
	private IEnumerator _ShowDoor(SimpleCallback callback = null, SimpleCallback callback2 = null) {
		while (ResourcesManager.GetInstance().isTextureSwitching) {
			yield return CoroutineReturnHelper.shortWait0010;
		}

		yield return CoroutineReturnHelper.shortWait0050;

		if (DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.LoadingDialog)) {
			DialogManager.GetInstance().CloseDialog();
		}
		
		_doorPrefab = Resources.Load<GameObject>("Prefabs/DoorToBattle/DoorToBattle");
		if (_doorPrefab != null) {
			this._doorObj = Instantiate(_doorPrefab) as GameObject;
			LogForDontDestroy.GetInstance().DontDestroyOnLoad(_doorObj);
			DoorOperation doorOperation = _doorObj.GetComponent<DoorOperation>();
			doorOperation.StartAni(callback, callback2);
			
			StoryManager.GetInstance().Pause();
		}
		
		yield return 1;
	}
	
	public void StopDoorLoading() {
		if( _doorObj != null ) {
		DoorOperation doorOperation = _doorObj.GetComponent<DoorOperation>();
			doorOperation.StopLoading();
		}
	}

	//消滅
	public void EndGoToBattleTransition() {
		if (_doorObj != null) {
			DoorOperation doorOperation = _doorObj.GetComponent<DoorOperation>();
			doorOperation.EndAni(GameTools.CreateCallback(() => {
				if (_doorObj != null) {
					LogForDontDestroy.GetInstance().DontDestroyOnLoadRemove(_doorObj);
					DestroyObject(_doorObj);
					_doorObj = null;
				}
				_doorPrefab = null;
			}));
		}
	}

	public void EndGoToMainMenuTransition() {
		Watchdog.Log("<color=#00fefeff>start open door: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
		if (_doorObj != null) {
			DoorOperation doorOperation = _doorObj.GetComponent<DoorOperation>();
			
			if (YPData.gameState == GameState.WinBattle || YPData.IsCycleFloor()) {
				MenuSceneSingleton<MenuController>.GetInstance().StartBattleResultAnimation();
			}
			
			doorOperation.EndAni(GameTools.CreateCallback(() => {
				if (_doorObj != null) {
					LogForDontDestroy.GetInstance().DontDestroyOnLoadRemove(_doorObj);
					DestroyObject(_doorObj);
					_doorObj = null;
				}
				_doorPrefab = null;
				Watchdog.Log("<color=#00fefeff>end open door: " + Watchdog.ReadTimer("EndBattle") + " ms ***</color>");
				if (YPData.gameState != GameState.WinBattle && !YPData.IsCycleFloor()) {
					ResourcesManager.GetInstance().SwitchTextureReleaseBattle(true);
					APICallHelper.FloorFail(YPData.curFloorData.floorId, YPData.curFloorData.floorHash, (rtnData) => DialogManager.GetInstance().CloseDialog());
				}
			}));
		}
	}
	
	public void LocalNotificationFeedback(string data) {
		Debug.Log("LocalNotificationFeedback" + data);
		if (data == "100" && MenuSceneSingleton<MenuController>.GetInstance() != null) {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(0);
		}
	}
	
	public void OpenFBPage() {
		leftApp = false;
		
		UnityEngine.Application.OpenURL(allExtLink[0]);
		
		GameTools.DoAction(() => {
			if (!leftApp) {
				UnityEngine.Application.OpenURL(allExtLink[1]);
			}
		}, 2);
	}
	
	public void OpenFBDiscussionGroup() {
		leftApp = false;
		
		UnityEngine.Application.OpenURL(allExtLink[2]);
		
		GameTools.DoAction(() => {
			if (!leftApp) {
				UnityEngine.Application.OpenURL(allExtLink[3]);
			}
		}, 2);
	}
	
	
	public void OpenIGPage() {
		leftApp = false;

		UnityEngine.Application.OpenURL(allExtLink[4]);
		
		GameTools.DoAction(() => {
			if (!leftApp) {
				UnityEngine.Application.OpenURL(allExtLink[5]);
			}
		}, 2);
	}
	
	public void OpenTOSIGPage() {
		leftApp = false;

		UnityEngine.Application.OpenURL(allExtLink[9]);
		
		GameTools.DoAction(() => {
			if (!leftApp) {
				UnityEngine.Application.OpenURL(allExtLink[10]);
			}
		}, 2);
	}
	
	public void OpenTOSFBPage() {
		leftApp = false;

		UnityEngine.Application.OpenURL(allExtLink[7]);
		
		GameTools.DoAction(() => {
			if (!leftApp) {
				UnityEngine.Application.OpenURL(allExtLink[8]);
			}
		}, 2);
	}
	
	
	public void OpenZENTATIXFBPage() {
		leftApp = false;
		
		UnityEngine.Application.OpenURL(allExtLink[11]);
		
		GameTools.DoAction(() => {
			if (!leftApp) {
				UnityEngine.Application.OpenURL(allExtLink[12]);
			}
		}, 2);
	}
	
	public static void LoadScene(string sceneName) {
		SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
	}
	
	public static void LoadSceneAdditive(string sceneName) {
		SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
	}
	
	public static AsyncOperation LoadSceneAsync(string sceneName) {
		return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
	}
	
	public static AsyncOperation LoadSceneAdditiveAsync(string sceneName) {
		return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
	}
};
