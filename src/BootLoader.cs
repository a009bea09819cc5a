/*
 * Runs the app's boot sequence. Awake fixes the frame rate and fades in a masking overlay. Start
 * loads saved audio, status bar and language preferences into YPData and launches the LoadSystems
 * coroutine. LoadSystems brings subsystems up one frame at a time, loads saved state and waits out
 * any restore dialog, then either shows the title screen (after DataInitEnd has received the
 * config API reply) or goes straight back into battle. _ReadConfigData applies the server config
 * and sets _isReplied to 2, the value DataInitEnd waits for. InitTestingComponent wires a panel of
 * test buttons and toggles, and awakeTestingComponent hides most of them.
 */
using System;
using System.Linq;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;

using MH;
using LitJson;


public class BootLoader : MonoBehaviour
{
    public UIRoot  uiRoot;

    /// <summary>
    /// Stage shortcut buttons. InitTestingComponent gives each button the stageId entry at the same
    /// position, so this list must not hold more entries than that array. _LoadBattleData hides
    /// entries 0 and 1.
    /// </summary>
    public List<SimpleButton>   buttonList;
    public SimpleButton         APIStageButton;
    public SimpleButton         loadCMSButton;
    public SimpleButton         mainMapButton;
    public SimpleButton         landingButton;
    public SimpleButton         clearSessionButton;
    public SimpleButton         gameCenterButton;

    public SimpleButton         fbGroupButton;

    public SimpleButton         testIAP1;
    public SimpleButton         testIAP2;

    public List<SimpleToggle>   toggleList;

    public Text                 abText;

    public SimpleButton         buttonChangeBlockStyle;
    public Text                 textBlockStyle;

    public SimpleButton         buttonIncDropSpeed;
    public SimpleButton         buttonDecDropSpeed;

    public Text                 textDropSpeed;

    public SimplePopupButton    langPuoupBtn;

    public SimpleButton         buttonResume;

    public SimpleButton         fbLoginButton;

    /// <summary>
    /// HomeBannerLoader reads this flag, and no banner is fetched when it is false.
    /// </summary>
    public bool                 showHomeBanner = true;

    /// <summary>
    /// "__Internal" binds these to natively linked plugin code rather than to a separate library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void showStatusBar();

    [DllImport("__Internal")]
    private static extern void hideStatusBar();

    public GameObject goStatusBar;

    public Camera camChatBot;

    private StageScene  _lastTestScene = null;
    /// <summary>
    /// When set, the next stage load copies this into StageSceneController.testThisScene and then
    /// clears it, so it applies to one load only.
    /// </summary>
    public StageScene   testScene;

    /// <summary>
    /// Config request state that DataInitEnd polls: 0 means not sent yet, 1 means a request is in
    /// flight, and 2 means _ReadConfigData has applied a config.
    /// </summary>
    private int _isReplied;

    /// <summary>
    /// These objects are activated only on the title-screen path of LoadSystems.
    /// </summary>
    public GameObject[] goTitleScreen;

    void Awake() 
    {
        GameUtils.FadeInOutMask(true, false);

        // Make the game runs at this frame rate
        QualitySettings.vSyncCount = 0;
        // NeverSleep keeps the display from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Unity honours targetFrameRate only when vSyncCount is 0, which is why the line above
        // clears it.
        Application.targetFrameRate = 30;

        // Resources.Load returns null if the prefab is missing, and Instantiate would then throw.
        GameObject go = Resources.Load<GameObject>("Prefabs/Masking");
        GameObject copyGO = (GameObject)GameObject.Instantiate(go);
        Masking mask = copyGO.GetComponent<Masking>();
        mask.dark2Clear (0.6f);
    }

    void Update()
    {
    }

    // Use this for initialization
    void Start()
    {
        Watchdog.Log("<color=#00ff00ff>------- End LoadLevel('BootLoader') -------</color>");

        // Clears any dialogs still queued from an earlier scene so none appears over the boot
        // flow.
        DialogManager.GetInstance().CloseDialogAndClearQueue();

        YPData.Init();
        // Each volume defaults to 1.0 (full) when no preference has been saved.
        YPData.setting.MusicVolume = MPlayerPrefs.LoadPref<float>("GAME_BGM_VOLUME", 1.0f);
        YPData.setting.SFXVolume = MPlayerPrefs.LoadPref<float>("GAME_SFX_VOLUME", 1.0f);

        // Init 'bgm/sfx' volume
        AudioManager.GetInstance().bgmVolume = YPData.setting.MusicVolume;
        AudioManager.GetInstance().sfxVolume = YPData.setting.SFXVolume;

        AudioManager.GetInstance().PlayBGMusic(BGMusic.HOME_BGM, true, 0.0f); 

        YPData.setting.isShowStatusBar = MPlayerPrefs.LoadPref<bool>("isStatusBar", true);
        GameManager.GetInstance().SetStatusBar(YPData.setting.isShowStatusBar);

        YPData.userData.languageInUse = GameUtils.curLangSetting;
        // _ReadConfigData treats an empty value here as unset and fills it from the server config,
        // so this must not be null.
        YPData.userData.defaultLanguage = MPlayerPrefs.LoadPref<string>("defaultLanguage");

        Debug.Log("BootLoader Start");

        // LoadSystems continues over later frames, so Start returns before the subsystems are up.
        StartCoroutine(LoadSystems());

        GameMaths.CalcRatioOfTerence();

        FBController controller = FBController.GetInstance();
    }

    /// <summary>
    /// Each "yield return 1" waits one frame, spreading subsystem start-up across frames before
    /// choosing the title or restore path.
    /// </summary>
    private IEnumerator LoadSystems()
    {
        int haveErrorLog = PlayerPrefs.GetInt("LogManger_HaveError", 0);
        // A log-manager error flag, or a version stored under Parse0 that differs from
        // VersionConfig.VERSION, sets haveErrorLog to 1. For example, a value left by an older
        // build clears and re-saves the data hash below.
        double oldParseVersion = Restore.GetInstance().LoadData<double>("Parse0", "aa#bae#");
        if (oldParseVersion != VersionConfig.VERSION)
        {
            haveErrorLog = 1;
        }

        // Prevent hacker
        if (haveErrorLog == 1)
        {
            YPData.ClearDataHash (); 
            YPData.SaveDataHash ();  
        }    

        yield return 1;

        DebugConsole.CreateInstance();

        yield return 1;

        Watchdog.Log("<color=#ff0000ff>LoadSystems: after ReloadCSV()</color>");

        AnalyticsManager.StartFlurrySession ();

        yield return 1;

        FBController controller = FBController.GetInstance();

        Watchdog.Log("<color=#ff0000ff>LoadSystems: after FBController()</color>");

        yield return 1;

        LocalNotificationController.GetInstance();

        Watchdog.Log("<color=#ff0000ff>LoadSystems: after LocalNotificationController()</color>");

        yield return 1;

        IAPManager.GetInstance().InitIAP();

        Watchdog.Log("<color=#ff0000ff>LoadSystems: after IAPManager.InitIAP()</color>");

        yield return 1;

        YPData.userData.ILCode = (uint)AntiCheat.iLCode;

        Restore.GetInstance();

        Watchdog.Log("<color=#ff0000ff>LoadSystems: after Restore.GetInstance()</color>");

        Debug.Log("haveUnclearedFloor == " + Restore.GetInstance().haveUnclearedFloor);            

        yield return 1;
        
        YPData.Init();
        // LoadGame may open a restore dialog. The loop below polls every shortWait0010 until it
        // closes, so the branch after it sees the player's answer.
        Restore.GetInstance().LoadGame();

        while(Restore.GetInstance().isRestoreDialogShowing)
            yield return CoroutineReturnHelper.shortWait0010;

        GameUtils.FadeInOutMask(true, true);
            
        // The game goes back into battle only when a restore is pending and the version stored
        // under Parse6 matches VersionConfig.VERSION. Either condition failing leads to the title
        // screen.
        if(!Restore.GetInstance().isRunRestore || (Restore.GetInstance().LoadData<double>("Parse6", "dg#") != VersionConfig.VERSION))
        {
            for(int i = 0; i < goTitleScreen.Length; i ++)
                goTitleScreen[i].SetActive(true);

            TitleUIController.GetInstance().StartRunSplashScreen2();

            // Run normally...
            yield return StartCoroutine(StartTitleScreen());
        }
        else
        {
            // Restore condition
            ResourcesManager.GetInstance().SwitchTextureEnteringBattle();

            // This path skips DataInitEnd, so it applies the config already held in
            // YPData.configData. That value must be non-null because _ReadConfigData dereferences
            // it at once.
            _ReadConfigData(YPData.configData);
            Restore.GetInstance().GoToBattle();
        }


        // On the title path this runs only after StartTitleScreen finishes, that is, after the
        // config reply and the LandingScene load.
        AnalyticsManager.AppLaunchedLog ();
    }

    /// <summary>
    /// Waits for the config reply, loads LandingScene additively over the boot scene, and only then
    /// lets TitleUIController accept the tap that continues.
    /// </summary>
    public IEnumerator StartTitleScreen()
    {
        yield return StartCoroutine(DataInitEnd());

        Watchdog.Log("<color=#ff0000ff>LoadSystems: after DataInitEnd()</color>");

        yield return 1;

        yield return GameManager.LoadSceneAdditiveAsync("LandingScene");

        yield return 1;

        TitleUIController.GetInstance().ReadyToStart();

        Watchdog.Log("<color=#ff0000ff>LoadSystems: after LandingScene load / DataInitEnd()</color>");
        Watchdog.Log("<color=#00ff00ff>*------------ Click screen to continue ------------</color>");
    }

    /// <summary>
    /// Hides the test controls that InitTestingComponent shows. fbGroupButton, the IAP test buttons
    /// and buttonChangeBlockStyle are not touched here.
    /// </summary>
    private void awakeTestingComponent()
    {
        loadCMSButton.gameObject.SetActive(false);
        mainMapButton.gameObject.SetActive(false);
        landingButton.gameObject.SetActive(false);
        clearSessionButton.gameObject.SetActive(false);
        gameCenterButton.gameObject.SetActive(false);
        buttonList.ForEach(button => button.gameObject.SetActive(false));
        APIStageButton.gameObject.SetActive(false);
        toggleList.ForEach(button => button.gameObject.SetActive(false));
        buttonIncDropSpeed.gameObject.SetActive(false);
        buttonDecDropSpeed.gameObject.SetActive(false);
        abText.gameObject.SetActive(false);
        fbLoginButton.gameObject.SetActive(false);
        buttonResume.gameObject.SetActive(false);
    }

    private void InitTestingComponent ()
    {
        loadCMSButton.Init(new SimpleCallback(new CallbackDataNoParm(ABLoader.GetInstance().UpdateAssetsBundle)), "Update AB");
        loadCMSButton.gameObject.SetActive(true);

        // Each toggle gets separate on and off callbacks built from the same setter with a fixed
        // argument. IsOn is then synced to the current YPData value.
        SimpleCallback onToggle = new SimpleCallback(new CallbackData<bool>(SetTestAB(), true));
        SimpleCallback offToggle = new SimpleCallback(new CallbackData<bool>(SetTestAB(), false));
        toggleList[0].Init(onToggle, offToggle);
        toggleList[0].IsOn = YPData.isTestAssetsBundle;
        toggleList[0].gameObject.SetActive(true);

        SimpleCallback onToggle1 = new SimpleCallback(new CallbackData<bool>(SetUseDummyStage(), true));
        SimpleCallback offToggle1 = new SimpleCallback(new CallbackData<bool>(SetUseDummyStage(), false));
        toggleList[1].Init(onToggle1, offToggle1);
        toggleList[1].IsOn = YPData.isUseDummyStageData;
        // The dummy-stage toggle is wired but left hidden.
        toggleList[1].gameObject.SetActive(false);

        SimpleCallback cb = new SimpleCallback( new CallbackDataNoParm(() => {
                GameManager.GetInstance().StartGame ();
            } ));
        mainMapButton.Init(cb, "Menu Scene");
        mainMapButton.gameObject.SetActive(true);

        SimpleCallback cb2 = new SimpleCallback( new CallbackDataNoParm(() => {
            // Sets the game state to Started and loads LandingScene directly, bypassing the title
            // flow.
            YPData.gameState = GameState.Started;
            GameManager.LoadScene("LandingScene");
                } ));
        landingButton.Init(cb2, "Landing");
        landingButton.gameObject.SetActive(true);

        SimpleCallback cb3 = new SimpleCallback( new CallbackDataNoParm(() => {
                // The session is cleared by storing an empty string rather than by deleting the
                // key.
                MPlayerPrefs.SavePref<string>("session", string.Empty);
                } ));
        clearSessionButton.Init(cb3, "ClearSession");
        clearSessionButton.gameObject.SetActive(true);

        SimpleCallback cb4 = new SimpleCallback( new CallbackDataNoParm(() => {
                // The authentication result goes to _GameCenterAuthenticatedHandler, which only
                // logs it.
                Social.localUser.Authenticate(_GameCenterAuthenticatedHandler);
                } ));
        gameCenterButton.Init(cb4, "Get Unique ID");
        gameCenterButton.gameObject.SetActive(true);

        fbGroupButton.Init( GameTools.CreateCallback (()=>{
            GameManager.LoadScene ("FacebookTest");
        }), "FB Group");

        testIAP1.Init(GameTools.CreateCallback(IAPManager.GetInstance().InitIAP), "Init IAP");
        testIAP2.Init(GameTools.CreateCallback(()=> {
            IAPManager.GetInstance().RequestProductData();
        }), "IAP Product");


        List<SimpleCallback> cbs = new List<SimpleCallback>();
        List<string> texts = new List<string>();
        // The lists are empty, so the language popup is initialised with no entries.
        langPuoupBtn.Init ("Language", cbs, texts);

        // buttonList[i] loads stageId[i]. For example, the third button loads stage 1000. There
        // are 14 IDs.
        int[] stageId = {
            998, 999,1000,1001,1002,1004,1005,1007,1008,1010,1011,1013,1014,1015
        };

        buttonList.ForEach((b,i) => {
            SimpleCallback oneCB = new SimpleCallback (new CallbackData<int>(_LoadBattleData(), stageId[i]));
            b.Init(oneCB, stageId[i].ToString());
            b.gameObject.SetActive(true);
        });

        // ID 10000 is a special case for _LoadBattleData. It sets the battling state and hides
        // buttons but does not start a battle.
        APIStageButton.Init(new SimpleCallback (new CallbackData<int>(_LoadBattleData(), 10000)));
        APIStageButton.gameObject.SetActive(true);
        abText.gameObject.SetActive(true);

        // BlockStyle is reset to 2 whenever this runs. Each click then cycles the value 2→3→1→2,
        // because anything above 3 wraps to 1.
        MPlayerPrefs.SavePref<int>("BlockStyle", 2);
        textBlockStyle.text = MPlayerPrefs.LoadPref<int>("BlockStyle").ToString();
        SimpleCallback incBlockSCB = new SimpleCallback (new CallbackData<GameObject>((go) => {
            int blockStyle = MPlayerPrefs.LoadPref<int>("BlockStyle");

            ++blockStyle;
            if(blockStyle > 3)
                blockStyle = 1;

            MPlayerPrefs.SavePref<int>("BlockStyle", blockStyle);
            go.GetComponent<Text>().text = blockStyle.ToString();
        }, textBlockStyle.gameObject));
		buttonChangeBlockStyle.Init(incBlockSCB);
		buttonChangeBlockStyle.gameObject.SetActive(true);

        // Drop speed is reset to 4.3 on each init. The buttons below step it by 0.1 with no upper
        // or lower bound, saving and displaying each new value.
        MPlayerPrefs.SavePref<float>("BlockDropSpeed", 4.3f);
        textDropSpeed.text = MPlayerPrefs.LoadPref<float>("BlockDropSpeed").ToString();
        SimpleCallback incDropSpeedSCB = new SimpleCallback (new CallbackData<GameObject>((go) => {
            float dropSpeed = MPlayerPrefs.LoadPref<float>("BlockDropSpeed");

            dropSpeed += 0.1f;

            MPlayerPrefs.SavePref<float>("BlockDropSpeed", dropSpeed);
            go.GetComponent<Text>().text = dropSpeed.ToString();
        }, textDropSpeed.gameObject));
        buttonIncDropSpeed.Init(incDropSpeedSCB);
        buttonIncDropSpeed.gameObject.SetActive(true);

        SimpleCallback decDropSpeedSCB = new SimpleCallback (new CallbackData<GameObject>((go) => {
            float dropSpeed = MPlayerPrefs.LoadPref<float>("BlockDropSpeed");

            dropSpeed -= 0.1f;

            MPlayerPrefs.SavePref<float>("BlockDropSpeed", dropSpeed);
            go.GetComponent<Text>().text = dropSpeed.ToString();
        }, textDropSpeed.gameObject));
        buttonDecDropSpeed.Init(decDropSpeedSCB);
        buttonDecDropSpeed.gameObject.SetActive(true);

        Debug.Log("Restore.GetInstance().haveUnclearedFloor " + Restore.GetInstance().haveUnclearedFloor);

        // Resume appears only when Restore reports an uncleared floor, and clicking it calls
        // LoadGame again.
        if (Restore.GetInstance().haveUnclearedFloor)
        {
            buttonResume.Init( GameTools.CreateCallback (()=>{
                Restore.GetInstance().LoadGame();
            }), "Resume");

            buttonResume.gameObject.SetActive(true);
        }
    }

    private System.Action<bool> SetTestAB()
    {
        return (isOn) => {
            YPData.isTestAssetsBundle = isOn;
        };
    }

    private System.Action<bool> SetUseDummyStage()
    {
        return (isOn) => {
            YPData.isUseDummyStageData = isOn;
        };
    }

    /// <summary>
    /// One handler is shared by every stage button and receives the stage ID bound to the clicked
    /// button.
    /// </summary>
    private System.Action<int> _LoadBattleData()
    {
        return (stageId) => {
            if(testScene != null)
            {
                StageSceneController.testThisScene = testScene;
                testScene = null;
            }

            YPData.gameState = GameState.Battling;

            // Only the first two entries are hidden and disabled, so buttonList needs at least two
            // entries.
            buttonList[0].gameObject.SetActive(false);
            buttonList[1].gameObject.SetActive(false);

            buttonList[0].enabled = false;
            buttonList[1].enabled = false;

            // For normal IDs the battle transition starts first. Dummy stage and team data are
            // built for the ID, Restore records the floor entry, and then LoadingScene loads.
            if(stageId != 10000)
            {
                GameManager.GetInstance().StartGoToBattleTransition(null, null);
                StageManager.GetInstance().CreateDummyStageData(stageId);
                StageManager.GetInstance().CreateDummyTeamData();

                Restore.GetInstance().EnterFloor();

                GameManager.LoadScene("LoadingScene");
            }
        };
    }

    /// <summary>
    /// Reports the result of the social-platform sign-in to the Report log channel, including the
    /// local user's name, ID and underage flag on success.
    /// </summary>
    private void _GameCenterAuthenticatedHandler(bool isSuccess)
    {
        if (isSuccess)
        {
            LogManager.Log(LogChannel.Report, "[GameCenter] Authentication successful");
            LogManager.Log(LogChannel.Report, string.Format("[GameCenter] Username: {0}, UserId: {1}, IsUnderage: {2}", Social.localUser.userName, Social.localUser.id, Social.localUser.underage));
        }
        else
        {
            LogManager.Log(LogChannel.Report, "[GameCenter] Authentication fail");
        }
    }

    /// <summary>
    /// Applies a config reply: asset-bundle hash and URLs, download-picture settings, language
    /// defaults, device flags and walkthrough links. It then stores and persists the config and
    /// broadcasts "AfterAPIConfig". HomeBannerLoader defines a method with that name.
    /// </summary>
    private void _ReadConfigData(ReturnJSONData.ConfigData configData)
    {
        // Record Hash from parse
        ABLoader.GetInstance().jsonHashFromServer = configData.abHash;

        // Record ZipFile URL From server
        YPData.assetsBundleDownloadPath = configData.abUrl;
        YPData.assetsBundleDownloadPaths = configData.abUrls;

        YPData.downloadPicShowDur = configData.dpDuration;
        YPData.downloadPicPaths = configData.dpUrls;

        // A server default language is adopted only when none was saved. CompareTo throws if the
        // stored value is null.
        if(YPData.userData.defaultLanguage.CompareTo(string.Empty) == 0 && configData.defaultLang != null)
        {
            YPData.userData.defaultLanguage = configData.defaultLang;
            MPlayerPrefs.SavePref<string>("defaultLanguage", configData.defaultLang);
        }

        // With no language in use, both language fields take the server default and are saved.
        // LanguageManager switches to that language, and the CSV reload runs as a coroutine on
        // this object, so it may finish later.
        if(YPData.userData.languageInUse.CompareTo(string.Empty) == 0 && configData.defaultLang != null)
        {
            YPData.userData.defaultLanguage = configData.defaultLang;
            YPData.userData.languageInUse = configData.defaultLang;
            MPlayerPrefs.SavePref<string>("languageInUse", configData.defaultLang);
            MPlayerPrefs.SavePref<string>("defaultLanguage", configData.defaultLang);
            LanguageManager.currentLanguage = LanguageManager.getUserLanguage(YPData.userData.languageInUse);
            StartCoroutine(LanguageManager.GetInstance().ReloadCSV(LanguageManager.currentLanguage));
        }

        // Flags are reset, then the flags of the first deviceName exactly equal to
        // SystemInfo.deviceModel are ORed in. For example, names ["A","B"] with properties [4,8]
        // and model "B" give 8. With no match the value stays 0.
        YPData.curMachineSettings = 0;
        for (int i = 0; i < configData.deviceName.Length; ++i)
        {
            if (configData.deviceName[i].CompareTo(SystemInfo.deviceModel) == 0)
            {
                YPData.curMachineSettings |= (uint)configData.deviceProperity[i];
                break;
            }
        }

        // The list is cleared first so that a repeated config read does not duplicate entries.
        // Each link becomes a Special option that opens its URL in the web view.
        YPData.walkthroughOptionData.Clear();

        // Both branches leave _isReplied at 2, which ends the DataInitEnd wait. This also happens
        // on the restore path, where no request was sent.
        if (configData.links != null)
        {
            configData.links.ForEach (link => {
                OptionData oneOptionData = new OptionData();
                oneOptionData.optionDataType = OptionDataType.Special;
                oneOptionData.isSpecialView = true;
                oneOptionData.specialSpriteName = "icon_social";
                oneOptionData.text = link.title;
                oneOptionData.callback = GameTools.CreateCallback(()=>{
                    MenuController.GetInstance ().OpenWebView (link.url, link.title);
                });
                oneOptionData.optionDataType = OptionDataType.Special;
                     YPData.walkthroughOptionData.Add (oneOptionData);

                _isReplied = 2;
                _isReplied = 2;
            });
            _isReplied = 2;
        }
        else
            _isReplied = 2;

        YPData.configData = configData;

        // Stored in the same Parse0 store from which LoadSystems reads the saved version, and
        // saved immediately.
        Restore.GetInstance().AddData<string>("Parse0", "aj#", ObjectSerializer.SerializeObject(YPData.configData), false);
        Restore.GetInstance().SaveData("Parse0");

        UIRoot.Broadcast("AfterAPIConfig");
    }

    /// <summary>
    /// Polls every shortWait0010. On the first pass, state 0 sends the request once and moves to 1,
    /// and the loop exits when state reaches 2. Nothing here times out, so if the success callback
    /// never runs the coroutine keeps waiting.
    /// </summary>
    private IEnumerator DataInitEnd()
    {
        while(true)
        {
            if(_isReplied == 0)
            {
                _isReplied = 1;

                Watchdog.Log("<color=#00ff00ff>*------------ Start config API ------------</color>");

                API.Request<ReturnJSONData.ConfigData>
                    (
                        APIEntry.apiConfig,
                        new Dictionary<string, object>(),
                        API.Mode.FORCE_SLIENT,
                        (configData) => _ReadConfigData(configData),
                        (rtnData) => false,
                        true,
                        true,
                        true
                    );
            }
            else {
                if(_isReplied == 2)
                    break;
            }

            yield return CoroutineReturnHelper.shortWait0010;
        }
    }

    /// <summary>
    /// Always reports false.
    /// </summary>
    public bool NetworkFail(ReturnJSONData.BaseData rtnData)
    {
        return false;
    }
}
