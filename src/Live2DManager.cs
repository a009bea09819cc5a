/*
 * Drives the full-screen character overlay: its animated icon, chat bot and pages for daily voice,
 * regular reward, Q&A, inventory and tutorial. Start sizes the panels to the shared dialog
 * container, loads effect prefabs and starts a repeating countdown every 0.5 seconds. Update moves
 * the icon between idle, night and inactivity animations. Show picks the page stage, raises
 * blockers and starts the _Show coroutine. _Show resets every page, may restore the stage saved in
 * PlayerPrefs, animates in, swaps the page after a delay and finally disables other cameras, which
 * TurnOnOtherCameras later restores from the shared cameras array.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
  
public partial class Live2DManager : MonoBehaviour {
  private static Live2DManager _instance;
  public UniWebView webview;
  public UnityEngine.GameObject content;
  public UIWidget container;
  /// <summary>
  /// Filled once in Start from StupidPositioning.StupidGetResolution().
  /// </summary>
  public Resolution currentResolution;
  public UITexture renderTexture;
  public GameObject uIFront;
  public ParticleSystem thinkBubble;
  public bool showBubble;
  public bool _runBubble;
  /// <summary>
  /// Show stops this bubble coroutine and clears its flags before StopAllCoroutines, so the bubble
  /// state never stays marked as running after a reopen.
  /// </summary>
  IEnumerator _coBubble;
  IEnumerator _coShowText;
  IEnumerator _coShowTopText;
  IEnumerator _coLoadingIcon;
  private GoTween openPauseTween;
  private GoTween closePauseTween;
  public GameObject loadingGlass;
  private bool _isWaitChatBotForAWhile;
  public string regularRewardRemainTime = string.Empty;
  /// <summary>
  /// Show compares this with Incomplete to force the RegularReward stage ahead of any remembered
  /// stage.
  /// </summary>
  public L2DRegularRewardStatus regulareRewardStatus = L2DRegularRewardStatus.Hours;
  private string _rrRemainTimeHMS = string.Empty;
  private string _rrRemainTimeBottom = string.Empty;
  /// <summary>
  /// While true, Update may switch the icon between idle_A and idle_B every 4 seconds; Update
  /// clears it when the 10-second inactivity expression fires, so that expression is not
  /// overwritten by the idle switch.
  /// </summary>
  private bool _isOverWrite = true;
  public L2DDVStatus dvStatus;
  public bool isfirstLogin;
  public SimpleModel chatBot;
  public UIEventListener chatbotHeadListener;
  public UIEventListener chatbotChestListener;
	/// <summary>
	/// Chosen in Show by a priority chain, then possibly replaced in _Show by the stage saved under
	/// the LIVE2DINTSTAGE PlayerPrefs key.
	/// </summary>
	public L2DIntStage intStage = L2DIntStage.QnA;
  /// <summary>
  /// Show falls back to this stage when no higher rule applies, except that RegularReward is mapped
  /// to ItemSystem instead of being reopened.
  /// </summary>
  private L2DIntStage _lastExitStage = L2DIntStage.QnA;
  private bool[] _bkDisableRecord = new bool[3];
	/// <summary>
	/// Guards Show against re-entry; it is set before _Show runs and reset to false only if _Show
	/// finds the overlay disabled.
	/// </summary>
	public bool isShowing = false;
  public bool isLoading = false;
  public bool isMainMenu = true;
  /// <summary>
  /// _Show waits this long before swapping the page, then waits welcomeTextDelay minus this before
  /// the top text; with 0.5 and 0.75 the second wait is 0.25 seconds.
  /// </summary>
  public float pageSwapDelay = 0.5f;
  public float welcomeTextDelay = 0.75f;
  public Color redTextOutline;
  public Color blueTextOutline;
  public Color yellowTextOutline;
  /// <summary>
  /// While set, Update neither counts idle time nor starts idle, night or inactivity animations.
  /// </summary>
  private bool _isPlayingAni;
  /// <summary>
  /// Seconds since the last touch or held left mouse button; reaching 10 triggers the inactivity
  /// expression.
  /// </summary>
  private float timeCount;
  /// <summary>
  /// Seconds of non-animating time since the last idle switch; reset at 4 seconds or when the
  /// inactivity expression starts.
  /// </summary>
  private float idleTimeCount;
  private L2DIntStage _nextIntStage;
  /// <summary>
  /// Height reserved for the device status bar, recomputed by ResetAnchor on every open.
  /// </summary>
  private int _topDeviceStatusBarOffset;
  /// <summary>
  /// When set, Show returns before doing anything besides resizing the container.
  /// </summary>
  public bool disableLive2D;
  private bool _isButtonBlocker;
  /// <summary>
  /// Makes sure BlockMenuController(true) and BlockMenuController(false) are issued as a single
  /// pair per open.
  /// </summary>
  private bool _isMenuBlocker;
  public UISprite blackBackGroud;
  /// <summary>
  /// Filled from the MCSV translation table in Show; the two static fields below make the refill
  /// happen once per language for all instances.
  /// </summary>
  public UILabel[] l2dStaticLabels;
  private static bool _isL2dStaticLabelLoaded = false;
  private static UserLanguage _lastL2dLoadedLanguage;
  // Life2D utility params
  private bool inCardView = false;
  private int _cardViewL2DIconSortingOrder;
  private float _cardViewUpOffset = 150f;
  private float _startDownloadTime;
  private bool _isDownloadIncomplete = false;
  public GameObject pauseBlocker;
  public GameObject menuBlocker;
  public Transform EffectPanel;
  /// <summary>
  /// Captured in Show; its name decides whether the daily voice path is taken.
  /// </summary>
  private ChatType.View _curView;
  /// <summary>
  /// Forwards to the main menu controller; Update checks that controller for null before touching
  /// the icon.
  /// </summary>
  public UISprite angelIconMask
  {
    get
    {
      return MenuSceneSingleton<MenuMainController>.GetInstance().angelIconMask;
    }
  }
  public SkeletonAnimation angelIcon
  {
    get
    {
      return MenuSceneSingleton<MenuMainController>.GetInstance().angelIcon;
    }
  }
  /********************
  * utility variable *
  ********************/
  private MenuContent _currentView
  {
    get
    {
      if (MenuSceneSingleton<MenuController>.GetInstance() != null)
      {
        if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO == null)
        {
          return MenuContent.None;
        }
        else
        {
          return MenuSceneSingleton<MenuController>.GetInstance().currentView;
        }
      }
      else
      {
        return MenuContent.None;
      }
    }
  }
  /// <summary>
  /// Time.time at the moment Show started the opening.
  /// </summary>
  public float pageinTime;
  /// <summary>
  /// Cameras disabled by TurnOffOtherCameras; TurnOnOtherCameras re-enables exactly these and
  /// clears the array.
  /// </summary>
  Camera[] cameras;
  /**********************************
   * audio params for downloadDVAud *
   **********************************/
  private WWW _audioWWW;
  private WWW _textureWWW;
  private int _currnetResponseId;
  private Texture2D _downloadedTexture = null;
  private ReturnJSONData.ChatData.ChatDataResponse[] _responses;
  private ReturnJSONData.ChatData.ChatDataResponse _currentResponse;
  private bool _isInvCombinePreviewResultCountShow = false;
  private int _expMotChangeCount;
  private float _expMotTime;
  private ReturnJSONData.GuidanceDailyUpdateData.AudioMotion[] _expMotDataList;
  private bool _finishDVVOLoading;
  private bool _finishDVPicLoading;
  private int _expMotCurrentStep = -1;
  public string shareLink = string.Empty;
  private Texture2D _downloadedTextureDV = null;
  public AudioClip _downloadedAudioDV = null;
  private string urlVO;
  private string urlPic;
  /****************************
   * Live2D common page stuff *
   ****************************/
  private GameObject life2DGiftPrefab;
  private GameObject life2DCombinePrefab;
  private GameObject life2DRecoverPrefab;
  private GameObject life2DNewItemPrefab;
  private GameObject life2DCombInvButtonPrefab;
  public UIPlayTween topDailyBoardTween;
  public TweenAlpha topDailyBoardTweenAlpha;
  public UIPlayTween textBoardTween;
  public TweenPosition textBoardTweenPosition;
  public UIWidget topDVAnchor;
  public UIToggle soundButtonToggle;
  public UITexture dailyBoardImage;
  public GameObject dailyVoice;
  public UILabel dailyVoiceMessage;
  public UIScrollView dailyVoiceScrollView;
  public MHScrollBar dailyVoiceScrollBar;
  private bool _isTextBoardTweenScaleCompleted;

  public UISprite dvLoadingTimerTop;
  public UISprite dvLoadingTimerBottom;
  
  public UISprite soundIcon1;
  public UISprite soundIcon2;
  public UISprite soundIcon3;
  private int soundIconState;
  public UISprite soundIconFull;
  
  public UIWidget dvTopDailyBoard;
  public UILabel dvDateTime;
  
  public GameObject commonPage;

  /******************************
   * Tutorial Page stuff *
   ******************************/

  public UIWidget tutorialPage;
  public UIWidget tutorialMaskPage;
  public TutorialMask tutorialMask;
  public UISprite tutorialSelection;
  public UILabel tutorialTextLabel;
  public UISprite tutorialTextBoard;
  public SimpleButton tutorialTopButton;
  public SimpleButton tutorialSelectionButton;
  public GameObject tutorialClickHere;
  public UIWidget tutorialCaptchaPage;
  public SimpleButton[] numberBtnArr;
  public UISprite numberBtnMask;
  public UILabel questionCDLabel;
  private int _tempRandom;
  private int _questionId;
  private int _questionCD;
  private ReturnJSONData.CaptchaData _questionData;
  private bool _isHasQuestion;
  /******************************
   * Common Event Page stuff *
   ******************************/
  public UILabel dateTimeLabel;
  public UIWidget topCommonAnchor;
  public UIWidget topCommonTextBlock;
  public UILabel topCommonText;
  public L2DTopText topTextScript;
  public UIScrollView topCommonTextView;
  public UISprite commInventoryHL;
  public UISprite commQnAHL;
  public UISprite commRewardHL;
  public UIWidget commRewardEn;
  public UIWidget commRewardEnButtonEffect;
  public UIWidget commRewardDis;
  public UILabel commRewardRemainTimeText;
  public UILabel commRewardCantTake;
  public UISprite commInvNewIndicator;
  public UIWidget commButtonsBlocker;
  public UIWidget invButtonsBlocker;
  public GameObject commInventoryButton;
  public UIWidget fbShare;

  public float topTextBlockFadeTime = 0.25f;
  /// <summary>
  /// Captured in Start after the anchors are refreshed, so it holds the laid-out resting position
  /// of the top text block.
  /// </summary>
  public Vector3 topTextBlockPosition = Vector3.zero;
  public float typeEffectSpeed = 0.02f;
  public float tweenInOffset = 50f;

  /******************************
   * Regular Reward Page stuff *
   ******************************/
  private ReturnJSONData.RegularRewardData _rrResultItem;
  private string _rrItemName;
  public GameObject RegularRewardPage;
  public UIWidget getOption;
  public UIWidget confirmOption;
  public UIPlayTween giftBoxTempEffect;
  public UILabel rrRewardItemNameText;
  public UISprite rrPboxItem;
  public UISprite rrPboxItemBG;
  public UIWidget rrGetRewardEffect;
  public UISprite rrLoadingIcon;
  public UISprite rrGetOptionGiftBox;
  public GameObject rrGetOptionButtons;
  public GameObject rrPboxIdleEffect;
  public UIWidget rrPboxMonster;
  public UISprite rrPboxMonsterIcon;
  public UISprite rrPboxMonsterFrame;
  public UISprite rrPboxMonsterBall;
  private bool _rrReadySFXPlayed;
  private TimeSpan rrRemainingTime;

  /******************************
   * Promo Page stuff *
   ******************************/
  private bool _hasTodayEvent = true;
  public GameObject qnAPage;
  public L2DQnARoot qaScript;
  public GameObject qnABottomButton;
  public UILabel topQuestionLabel;
  public SimpleButton backButton;
  public UILabel backText;
  public L2DQnAButton qnAButtonPrefab;
  public UIScrollView qnAScrollView;
  public UITexture qnATexture;
  //===============
  public Dictionary<string, L2DQnAButton> qnABtnDict = new Dictionary<string, L2DQnAButton>();
  public Dictionary<string, ReturnJSONData.Live2DQuestion.AnswerDetails> questionAnswerDic = new Dictionary<string, ReturnJSONData.Live2DQuestion.AnswerDetails>();
  public Dictionary<string, ReturnJSONData.Live2DQuestion> questionDic = new Dictionary<string, ReturnJSONData.Live2DQuestion>();
  public Dictionary<string, Texture2D> questionImageDic = new Dictionary<string, Texture2D>();
  private string _questionTopId = string.Empty;
  private string _questionRefId = string.Empty;
  private string _questionPrevId = string.Empty;
  public Dictionary<string, GameObject> qaSubDict = new Dictionary<string, GameObject>();
  private string _qnaCurrType = string.Empty;
  private bool _qnaCouldBack;
  private bool _qnaIsBack;
  private Stack<float> _qnaLastPos = new Stack<float>();
  public float qaBackDelay = 0.25f;
  [HideInInspector]
  public float qaBackTime;
  //===============
  public int qaMainSel = -1;
  public int qaSubSel = -1;
  public bool qaAPIerror = false;

  /************************
   * Inventory Page stuff *
   ************************/
  private const int _invMinBoxesShowCount34 = 12;
  private const int _invItemUseAdjBarMaxCount = 10;
  private const int _invCombPreviewBarMaxCount = 10;
  public GameObject inventoryPage;
  public UIGrid invItemGrid;
  public UIScrollBar invItemDummyScrollBar;
  private int _invRowCount = 2;
  private int _invColAt43mode = 0;
  public GameObject l2DRRSmallItemContainer;
  private GameObject[] _instItemObject;
  public UIScrollView invItemScrollView;
  public UIPanel invItemScrollPanel;
  public UISprite invRightArrow;
  public UISprite invLeftArrow;
  public UIWidget invFrameContainer;
  public UIWidget invCombPreview;
  public UIWidget invItemUseAdj;
  public UIWidget invRewardItem;
  public UserItem invSelectedItem;
  private UserItem _invSelectedItem2;
  private bool _invIsItemNewUpdated;
  private bool _invIsItemUpdated;
  private bool _invDailyCleared;
  private bool _invNewItemAtTheEnd;
  private int _invNewItemStartPos = -1;
  public GameObject invBottomItemContainer;
  private int _invItemUseAdjCount;
  public GameObject invItemUseAdjBigIconBoxConfirmButton;
  public GameObject invItemUseAdjBigIconBoxGrayButton;
  public UIWidget invItemUseAdjBigIconBox;
  public UILabel invItemUseAdjBigIconBoxText;
  public UISprite invItemUseAdjBigIconBoxSprite;
  public UILabel invItemUseAdjTitleText;
  public UIWidget invItemUseAdjIcon;
  public UISprite invItemUseAdjIconSprite;
  public UILabel invItemUseAdjIconText;
  public UISlider invItemUseAdjSliderBar;
  private bool _invItemUseAdjSliderBarPlusEnable;
  private bool _invItemUseAdjSliderBarMinusEnable;
  public UIWidget invItemUseAdjSendContainer;
  public UIWidget invItemUseAdjConfirmContainer;
  public UIWidget invItemUseAdjScrollnConfirm;
  public UIWidget invItemUseAdjScrollSet;
  public BoxCollider invItemUseAdjBoxColliderCancel;
  public BoxCollider invItemUseAdjBoxColliderConfirm;
  public BoxCollider invItemUseAdjBoxColliderSend;
  public UIWidget invItemUseAdjSendButton;
  public UISprite invItemUseAdjSendButtonBG;
  public UILabel invItemUseAdjSendButtonText;
  public UIButton invItemUseAdjPlus;
  public UIButton invItemUseAdjMinus;

  private GameObject[] _invInstRewardItemBoxes;
  public UIGrid invRewardItemGrid;
  public GameObject invRewardItemBoxPrefab;
  public UIPanel invRewardScrollPanel;
  public UIScrollView invRewardScrollView;
  public UILabel invRewardItemQuality;
  public UILabel invRewardItemMonsterWarning;
  /// <summary>
  /// Baseline clip region of the reward scroll panel, captured in Start before any resizing changes
  /// it.
  /// </summary>
  private Vector4 _invRewardScrollPanelClipRegion;
  public UIWidget invCombPreviewUpperBox;
  public UIWidget invCombPreviewLowerBox;
  public UIWidget invCombPreviewMiddleBox;
  public UISprite invCombPreviewUpperLink;
  public UISprite invCombPreviewLowerLink;
  public UILabel invCombPreviewMiddleBoxMonsterCount;
  public UILabel invCombPreviewUpperBoxItemCount;
  public UILabel invCombPreviewMiddleBoxItemCount;
  public UILabel invCombPreviewLowerBoxItemCount;
  public UILabel invCombPreviewTitleText;
  public UIWidget invCombPreviewScrollnConfirm;
  public UIWidget invCombPreviewScrollSet;
  public UISprite invCombPreviewNotEnoughButton;
  public UISlider invCombPreviewSliderBar;
  public UIWidget invCombPreviewCombineContainer;
  public UIWidget invCombPreviewConfirmContainer;
  public BoxCollider invCombPreviewBoxColliderCancel;
  public BoxCollider invCombPreviewBoxColliderConfirm;
  public BoxCollider invCombPreviewBoxColliderCombine;
  private bool _invCombPreviewSliderBarPlusEnable;
  private bool _invCombPreviewSliderBarMinusEnable;
  public UIWidget invCombPreviewCombineButton;
  public UISprite invCombPreviewCombineButtonBG;
  public UILabel invCombPreviewCombineButtonText;
  private int _invCombPreviewUpperFactor;
  private int _invCombPreviewLowerFactor;
  private int _invCombPreviewSliderStep;
  private int _invCombinePreviewResultCount;
  public UIButton invCombPreviewPlus;
  public UIButton invCombPreviewMinus;
  private UsedItemData _invUsedItemData;
  private MergeItemData _invMergedItemData;
  public float _InvItemClickTime;
  private int _invLastItemExpiryTimeStamp = 0;
  private List<string> _invExpiryItemList = new List<string>();
  public bool isInvItemReach00s = false;
  private int _invMinBoxesShowCount = 10;
  private int _invItemUseAdjMaxCalCount = 10;
  private int _invCombPreviewMaxCalCount = 10;
  private Dictionary<int, Vector3> _OriginPosition = new Dictionary<int, Vector3>();
  private float _invLongPressDelay = 0.5f;
  private float _invLongPressRate = 0.05f;
  private float invArrowAlphaFactor = 0.1f;
  public int invTopMsgDisplayLv = 20;
  void Start() {
    // The IsInvoking check keeps a second Start call from scheduling a duplicate countdown that
    // would tick twice as fast.
    if (!IsInvoking("_UpdateCountDown"))
    {
      InvokeRepeating("_UpdateCountDown", 0.0f, 0.5f);
    }
    // The daily voice starts with no action until data arrives, so Show cannot choose the
    // DailyVoice stage before then.
    dvStatus = L2DDVStatus.NoAction;
    this.gameObject.transform.localPosition = Vector3.zero;
    // The overlay content stays hidden until it is opened.
    content.gameObject.SetActive(false);
    // Returning false tells UniWebView not to close the view; it is only hidden, so the same
    // instance stays attached to this manager.
    this.webview.OnWebViewShouldClose += delegate(UniWebView webView)
    {
      webView.Hide(false);
      return false;
    };
    // Anchors must be applied before the position is read, otherwise topTextBlockPosition would
    // store the unanchored prefab position.
    this.topCommonTextBlock.ResetAndUpdateAnchors();
    this.topTextBlockPosition = this.topCommonTextBlock.transform.localPosition;

    // Falls back to the dialog container when none is assigned; the size is copied from the dialog
    // container in either case.
    if (container == null)
    {
      container = DialogManager.GetInstance().container;
    }
    container.width = DialogManager.GetInstance().container.width;
    container.height = DialogManager.GetInstance().container.height;
    // The common page is stretched to the same size as the container so its anchored children line
    // up with it.
    UIWidget containerWidget = commonPage.GetComponent<UIWidget>();
    containerWidget.width = container.width;
    containerWidget.height = container.height;

    currentResolution = StupidPositioning.StupidGetResolution();
    // Places the bottom button on the lower edge: a container 1280 high puts it at y = -640.
    qnABottomButton.transform.localPosition = new Vector3(0f, -container.height / 2f, 0f);
    LoadQnAPrefab();
    // Moving the Q&A page under the front UI root keeps it drawn with that layer rather than under
    // this object.
    qnAPage.transform.parent = uIFront.transform;

    tutorialPage = null;
    tutorialCaptchaPage = null;
    tutorialMaskPage = null;

    life2DGiftPrefab = Resources.Load<GameObject>("Live2D/Effect/Live2D_Gift");
    life2DCombinePrefab = Resources.Load<GameObject>("Live2D/Effect/Live2D_CombineItem_animation");
    life2DRecoverPrefab = Resources.Load<GameObject>("Live2D/Effect/Live2D_stamina_recovery_effect");
    life2DNewItemPrefab = Resources.Load<GameObject>("Live2D/Effect/prefabs/Live2D_itemlan");
    life2DCombInvButtonPrefab = Resources.Load<GameObject>("Live2D/Effect/prefabs/Live2D_ItemGet");

    // Saved after the panel exists so later code can restore the original clip region.
    this._invRewardScrollPanelClipRegion = invRewardScrollPanel.baseClipRegion;
  }

  void Update() {
    // All icon animation work needs the main menu controller and its icon; elsewhere timeCount
    // does not advance.
    if (MenuSceneSingleton<MenuMainController>.GetInstance() != null && angelIcon != null)
    {
      timeCount += Time.deltaTime;
      if (!_isPlayingAni)
      {
        idleTimeCount += Time.deltaTime;
      }

      // Any touch, or the left mouse button held down, counts as activity and restarts the
      // inactivity timer.
      if (Input.touchCount > 0 || Input.GetMouseButton(0))
      {
        timeCount = 0;
      }

      // From 01:00 to 05:59 local time the tired loop plays; it is only set when a different
      // animation is current, so it is not restarted every frame.
      if (System.DateTime.Now.Hour >= 1 && System.DateTime.Now.Hour < 6)
      {
        var currentTrack = angelIcon.state.GetCurrent(0);
        if (!_isPlayingAni && (currentTrack == null || currentTrack.Animation.Name != "tired"))
        {
          angelIcon.state.SetAnimation(0, "tired", true);
        }
      }
      else if (idleTimeCount >= 4f)
      {
        idleTimeCount = 0f;
        if (!_isPlayingAni && _isOverWrite)
        {
          int rand = Rand.Range(0, 2);
          if (rand == 0)
          {
            angelIcon.state.SetAnimation(0, "idle_A", true);
          }
          else
          {
            angelIcon.state.SetAnimation(0, "idle_B", true);
          }
        }
      }
    }


    // After 10 seconds without input and with no animation playing, one of two expressions is
    // chosen at random and the idle counter restarts.
    if (timeCount >= 10f && !_isPlayingAni)
    {
      _isOverWrite = false;
      idleTimeCount = 0;
      int rand = Rand.Range(0, 2);
      if (rand == 0)
      {
        PlayL2DExpression("yawn", L2DExpressionColor.Original);
      }
      else
      {
        PlayL2DExpression("music", L2DExpressionColor.Original);
      }
    }

    //wordwrap related on dirty UILabel - to be compartible with unity4.1.3
    if (topCommonText != null)
    {
      topCommonText.overflowMethod = UILabel.Overflow.ResizeHeight;
    }

    if (topCommonTextView != null)
    {
      topCommonTextView.movement = UIScrollView.Movement.Vertical;
    }

    
  }

  /// <summary>
  /// Disables every active camera not on layer 12 and keeps the list; FindObjectsOfType skips
  /// inactive objects, so cameras that were already off are not recorded and are not later turned
  /// on.
  /// </summary>
  private void TurnOffOtherCameras()
  {
    cameras = UnityEngine.Object.FindObjectsOfType<Camera>();
    for (int i = 0; i < cameras.Length; i++)
    {
      if (cameras[i].gameObject.layer != 12)
      {
        cameras[i].gameObject.SetActive(false);
      }
    }
  }

  private void TurnOnOtherCameras()
  {
    // Without a prior TurnOffOtherCameras there is nothing to restore, so a second call does
    // nothing.
    if (cameras == null || cameras.Length == 0)
    {
      return;
    }
    for (int i = 0; i < cameras.Length; i++)
    {
      if (cameras[i].gameObject.layer != 12)
      {
        cameras[i].gameObject.SetActive(true);
      }
    }
    // Cleared so the same cameras are not toggled again by a later call.
    cameras = null;
  }

  /**
   * ResetUI - Callled before Show()
   * Reset everything on UI from previous set
   * 
   */
  private void ResetUI()
  {
    // The anchor offset is computed first; the page resets follow, then the leftover effects are
    // removed.
    ResetAnchor();
    _ResetChatBot();
    _ResetDailyVoice();
    _ResetCommonPage();
    _ResetRegularRewardPage(); // and countdown timer
    _ResetQnAPage();
    _ResetInventoryPage();
    _ResetEffects();
  }

  private void _ResetEffects()
  {
    //Effect_gift
    Transform t = null;
    // Detaching before Destroy takes the clone out of the panel at once, since Destroy only
    // removes the object at the end of the frame; only the first matching clone is removed per
    // call.
    t = EffectPanel.Find("Live2D_Gift(Clone)");
    if (t != null)
    {
      t.parent = null;
      Destroy(t.gameObject);
    }

    //Effect_combine
    t = EffectPanel.Find("Live2D_CombineItem_animation(Clone)");
    if (t != null)
    {
      t.parent = null;
      Destroy(t.gameObject);
    }

    //Effect_recover
    t = EffectPanel.Find("Live2D_stamina_recovery_effect(Clone)");
    if (t != null)
    {
      t.parent = null;
      Destroy(t.gameObject);
    }

    //Effect_new_item for inventory
    t = invBottomItemContainer.transform.Find("Live2D_itemlan(Clone)");
    if (t != null)
    {
      t.parent = null;
      Destroy(t.gameObject);
    }

    //Effect_new_item for commPage inventory Button
    t = commInventoryButton.transform.Find("Live2D_ItemGet(Clone)");
    if (t != null)
    {
      t.parent = null;
      Destroy(t.gameObject);
    }
  }

  private void _ResetChatBot()
  {
    // Puts the chat bot back at its fixed world position of y = -1.8 on each open.
    chatBot.GetComponent<Transform>().position = new Vector3(0, -1.8f, 0);
  }

  private void ResetAnchor()
  {
    // Stays zero while battling, when settings are missing, or when the status bar is hidden.
    this._topDeviceStatusBarOffset = 0;
    if (YPData.gameState != GameState.Battling && YPData.setting != null && YPData.setting.isShowStatusBar)
    {
      this._topDeviceStatusBarOffset = GameTools.GetStatusBarHeight();
    }
  }

  // Show up the current page
  public void Show() {
    // The container size is copied before the guard below, so it is refreshed even when the
    // overlay is already showing; when the battle GUI also exists its size wins because it is
    // assigned second.
    if (MenuSceneSingleton<MenuController>.GetInstance() != null)
    {
      container.width = MenuSceneSingleton<MenuController>.GetInstance().container.width;
      container.height = MenuSceneSingleton<MenuController>.GetInstance().container.height;
      Debug.Log("Live2DManager: container.width == " + container.width + " container.height == " + container.height);
    }
    if (BaseSingleton<Battle2DGui>.GetInstance() != null)
    {
      container.width = BaseSingleton<Battle2DGui>.GetInstance().uiContainer.width;
      container.height = BaseSingleton<Battle2DGui>.GetInstance().uiContainer.height;
      Debug.Log("Live2DManager: container.width == " + container.width + " container.height == " + container.height);
    }
    // Blocks a second open while showing, and any open while the overlay is disabled.
    if (isShowing || disableLive2D) {
      return;
    }
    // Outside battle the menu blocker is raised; in battle the pause blocker is used.
    if (BaseSingleton<Battle2DGui>.GetInstance() == null)
    {
      menuBlocker.SetActive(true);
    }
    else
    {
      pauseBlocker.SetActive(true);
    }
    this.isShowing = true;
    ButtonsBlocker(true);
    // Static labels are refilled on the first open and whenever the language changed since the
    // last fill.
    if (!_isL2dStaticLabelLoaded || _lastL2dLoadedLanguage != LanguageManager.currentLanguage)
    {
      l2dStaticLabels[0].text = LM.Text("LABEL_BACK", TranslationTable.MCSV);
      l2dStaticLabels[1].text = LM.Text("LABEL_L2D_NAME", TranslationTable.MCSV);
      l2dStaticLabels[2].text = LM.Text("LABEL_L2D_MERGE_RESULT_TITLE", TranslationTable.MCSV);
      l2dStaticLabels[3].text = LM.Text("LABEL_L2D_USE_POTION_BUTTON", TranslationTable.MCSV);
      l2dStaticLabels[4].text = LM.Text("LABEL_OK", TranslationTable.MCSV);
      l2dStaticLabels[5].text = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
      l2dStaticLabels[6].text = LM.Text("LABEL_L2D_GIFT_TITLE", TranslationTable.MCSV);
      l2dStaticLabels[8].text = LM.Text("LABEL_L2D_MERGE_TITLE", TranslationTable.MCSV);
      l2dStaticLabels[9].text = LM.Text("LABEL_L2D_MERGE_BUTTON", TranslationTable.MCSV);
      l2dStaticLabels[10].text = LM.Text("LABEL_OK", TranslationTable.MCSV);
      l2dStaticLabels[11].text = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
      l2dStaticLabels[12].text = LM.Text("LABEL_L2D_RR_TITLE", TranslationTable.MCSV);
      l2dStaticLabels[13].text = LM.Text("LABEL_OK", TranslationTable.MCSV);
      l2dStaticLabels[14].text = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
      l2dStaticLabels[15].text = LM.Text("LABEL_OBTAIN", TranslationTable.MCSV);
      l2dStaticLabels[16].text = LM.Text("LABEL_L2D_NAME", TranslationTable.MCSV);
      l2dStaticLabels[17].text = LM.Text("LABEL_BACK", TranslationTable.MCSV);
      l2dStaticLabels[18].text = LM.Text("LABEL_L2D_BAG_BUTTON", TranslationTable.MCSV);
      l2dStaticLabels[19].text = LM.Text("LABEL_L2D_CANT_REDEEM", TranslationTable.MCSV);
      l2dStaticLabels[20].text = LM.Text("LABEL_L2D_RR_BUTTON", TranslationTable.MCSV);
      l2dStaticLabels[21].text = LM.Text("LABEL_L2D_QA_BUTTON", TranslationTable.MCSV);
      l2dStaticLabels[22].text = LM.Text("LABEL_OK", TranslationTable.MCSV);
      l2dStaticLabels[23].text = LM.Text("LABEL_L2D_CANT_MERGE_BUTTON", TranslationTable.MCSV);
      l2dStaticLabels[24].text = LM.Text("LABEL_L2D_ITEM_TITLE", TranslationTable.MCSV);
      l2dStaticLabels[25].text = LM.Text("LABEL_L2D_USE_POTION_BUTTON", TranslationTable.MCSV);
      l2dStaticLabels[26].text = LM.Text("LABEL_L2D_USE_POTION_BUTTON", TranslationTable.MCSV);
      _isL2dStaticLabelLoaded = true;
      _lastL2dLoadedLanguage = LanguageManager.currentLanguage;
    }
    // The chat bot takes the current sound effect volume before it can play anything.
    chatBot.SyncCurrentSFXVolume();

    if (BaseSingleton<MarqueeMessage>.GetInstance() != null)
    {
      BaseSingleton<MarqueeMessage>.GetInstance().Close();
    }

    if (_coBubble != null) {
      StopCoroutine (_coBubble);
      _coBubble = null;
      _runBubble = false;
      showBubble = false;
    }

    // Stops every coroutine on this object, including a previous _Show still waiting, before the
    // new one starts.
    StopAllCoroutines ();
    inCardView = false;
    // The card view check decides below whether the Q&A stage is forced.
    if (MenuSceneSingleton<CardView>.GetInstance() != null && MenuSceneSingleton<CardView>.GetInstance().isShowing)
    {
      inCardView = true;
    }

    if (BaseSingleton<L2DMessage>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().goTopPanelHolder.activeSelf)
    {
      if (BaseSingleton<L2DMessage>.GetInstance().isShowing)
      {
        BaseSingleton<L2DMessage>.GetInstance().Close();
      }
    }
    // Captured once so the stage choice here and the daily voice checks in _Show see the same
    // view.
    _curView = GetCurrentView();
    qnABottomButton.SetActive(true);

    // Priority: tutorial, then daily voice on the advertising view with data, then Q&A in battle
    // or card view, then an incomplete regular reward, then the last exit stage; a last exit of
    // RegularReward reopens on ItemSystem.
    if (MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
    {
      intStage = L2DIntStage.Tutorial;
    }
    else if (_curView.name == "Advertising" && dvStatus == L2DDVStatus.HasData) //For some reason, DV will show up at the bottom for 1~2 frame, so I move all the stupid thing into ExtraMenuHomeView
    {
      intStage = L2DIntStage.DailyVoice;
    }
    else if (YPData.gameState == GameState.Battling || inCardView)
    {
      intStage = L2DIntStage.QnA;
    }
    else if (regulareRewardStatus == L2DRegularRewardStatus.Incomplete)
    {
      intStage = L2DIntStage.RegularReward;
    }
    else if (_lastExitStage == L2DIntStage.RegularReward)
    {
      intStage = L2DIntStage.ItemSystem;
    }
    else
    {
      intStage = _lastExitStage;
    }

    // The top text block starts invisible; the tutorial branch of _Show or the later top text step
    // shows it.
    topCommonTextBlock.alpha = 0;
    // Recorded before the coroutine so it marks the moment of the open request.
    this.pageinTime = Time.time;
    StartCoroutine (_Show ());
    AnalyticsManager.Live2DOpenLog(_curView.GetzoneID());
    qnATexture.gameObject.SetActive(false);

    // for inventory
    _InvShowNewIndicator();
  }

  /// <summary>
  /// Blocks the menu controller for the whole opening; the flag stops a second block being issued.
  /// </summary>
  IEnumerator _Show() {
    if (_isMenuBlocker == false)
    {
      _isMenuBlocker = true;
      MenuSceneSingleton<MenuController>.GetInstance().BlockMenuController(true);
    }
    // If the overlay was disabled after Show, the blockers are lowered again and isShowing is
    // cleared so a later Show can retry.
    if (disableLive2D == true)
    {
      ButtonsBlocker(true);
      ThinkingOff();
      if (BaseSingleton<Battle2DGui>.GetInstance() == null)
      {
        menuBlocker.SetActive(false);
      }
      else
      {
        pauseBlocker.SetActive(false);
      }

      isShowing = false;
      yield break;
    }

    // Every page is reset before the first frame is yielded, so nothing from the previous open is
    // seen.
    ResetUI();

    // tutorial
    yield return null;
    // The tutorial opens at once on its page with the text block visible at a fraction of the
    // height from the bottom, e.g. 0.3 of 1280 gives y = -384; this branch ends before the menu
    // unblock and camera switch-off below.
    if (MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
    {
      topCommonTextBlock.alpha = 1f;
      topCommonTextBlock.transform.localPosition = new Vector3(topCommonTextBlock.transform.localPosition.x, -L2DDisplayUtility.GetInstance().topCommonPaneFromBottom * container.height, topCommonTextBlock.transform.localPosition.z);
      isShowing = true;
      ButtonsBlocker(true);
      SwapPage();
      yield break;
    }



    // On the main menu, when the live message is empty, "Continue" or "Training" and the view is
    // not already Live2DView, a welcome or unhappy message is set and the game state moves to
    // Live2DView.
    if (isMainMenu && (string.IsNullOrEmpty(YPData.getLiveZ().LiveMessage) || YPData.getLiveZ().LiveMessage == "Continue" || YPData.getLiveZ().LiveMessage == "Training") && _currentView.ToString() != "Live2DView")
    {
      if (_hasTodayEvent == false || qaAPIerror)
      {
        YPData.getLiveZ().LiveMessage = LM.Text("L2DAPI_UNHAPPY");
        YPData.getLiveZ().LiveState = Live2DState.CommonPage;
        isfirstLogin = false;
        YPData.gameState = GameState.Live2DView;
      }
      else
      {
        YPData.getLiveZ().LiveMessage = LM.Text("L2DTRAINING_WELCOME");
        YPData.getLiveZ().LiveState = Live2DState.CommonPage;
        isfirstLogin = false;
        YPData.gameState = GameState.Live2DView;
      }

      // Except on the daily voice path, the saved stage replaces the one chosen in Show; whatever
      // the converter writes to intStage is used even if parsing fails.
      if (_currentView.ToString() == "Advertising" && dvStatus == L2DDVStatus.HasData) //For some reason, DV will show up at the bottom for 1~2 frame, so I move all the stupid thing into ExtraMenuHomeView
      {
      }
      else
      {
        if (MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
        {
          intStage = L2DIntStage.Tutorial;
        } else {
          string lastState = PlayerPrefs.GetString("LIVE2DINTSTAGE", string.Empty);
          if (lastState != string.Empty)
          {
            L2DIntStageConverter.TryParse(lastState, out intStage);
          }
        }
      }
    }
    else
    {
      if (_currentView.ToString() == "Advertising" && dvStatus == L2DDVStatus.HasData) //For some reason, DV will show up at the bottom for 1~2 frame, so I move all the stupid thing into ExtraMenuHomeView
      {
      }
      else
      {
        if (MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
        {
          intStage = L2DIntStage.Tutorial;
        } else
        {
          string lastState = PlayerPrefs.GetString("LIVE2DINTSTAGE", string.Empty);
          if (lastState != string.Empty)
          {
            L2DIntStageConverter.TryParse(lastState, out intStage);
          }
        }
      }
    }

    // Daily voice plays its board fade first; when that finishes, the text board tweens and the
    // top text position tween start.
    if (_curView.name == "Advertising" && dvStatus == L2DDVStatus.HasData) //For some reason, DV will show up at the bottom for 1~2 frame, so I move all the stupid thing into ExtraMenuHomeView
    {
      topDailyBoardTween.Play();
      topDailyBoardTweenAlpha.Play();
      topDailyBoardTweenAlpha.OnFinished = delegate() {
        textBoardTween.Play();
        textBoardTweenPosition.Play();
        topTextScript.ResetTextPositionTween().PlayForward();
      };
    }

    ButtonsBlocker(true);
    AnimateIn();

    // After pageSwapDelay the buttons are unblocked and the page swapped; the daily voice path
    // keeps them blocked here.
    yield return new WaitForSeconds(pageSwapDelay);
    if (_curView.name == "Advertising" && dvStatus == L2DDVStatus.HasData) //For some reason, DV will show up at the bottom for 1~2 frame, so I move all the stupid thing into ExtraMenuHomeView
    {
    }
    else
    {
      ButtonsBlocker(false);
      SwapPage();
    }

    // The remaining gap up to welcomeTextDelay passes before the menu is unblocked and the top
    // text starts.
    yield return new WaitForSeconds(welcomeTextDelay - pageSwapDelay);

    if (_isMenuBlocker == true)
    {
      _isMenuBlocker = false;
      MenuSceneSingleton<MenuController>.GetInstance().BlockMenuController(false);
    }

    TryTopText();

    // Marks the opening complete only after the top text has been started.
    isShowing = true;
    //turn off other cameras
    TurnOffOtherCameras();
  }
}
