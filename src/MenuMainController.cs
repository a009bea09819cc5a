/*
 * Drives the main menu's header and notification area. Start wires the buttons and sets the first
 * label values. Update then refreshes the stamina gauge once per second, alternates the
 * name/status and stamina/timer displays on a 3 s / 20 s cycle, keeps the top blocker in step with
 * the announcement dialog, and restyles the message bubble from Live2DManager state.
 * UpdateUserData is called from elsewhere to push YPData.userData into the labels, badges and exp
 * bar, animating coin and stone changes from the last values seen. The announcement dialog moves
 * between an off-screen start position and a top position, either under the finger through
 * DialogDragStart, DialogDrag and DialogDragEnd (which share _dragCount, _deltaY, delta and
 * _isFoulDrag) or automatically through ShowDialog, while DialogReset and DialogDeactivate close
 * it and every movement step also repositions the bottom menu.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Scene singleton: Awake stores the first instance, and code in this class also reaches it through
/// MenuSceneSingleton&lt;MenuMainController&gt;.GetInstance().
/// </summary>
public class MenuMainController : MenuSceneSingleton<MenuMainController>
{
	/// <summary>
	/// 名稱自動旋轉器
	/// </summary>
	public MainMenuUserName nameSwitcher;			//使用者名稱
	/// <summary>
	/// 使用者等級
	/// </summary>
	public UILabel userNameLabel;
	/// <summary>
	/// 使用者頭銜
	/// </summary>
	public UILabel userStatusLabel;
	/// <summary>
	/// 使用者等級數字
	/// </summary>
	public UILabel levelLabel;
	/// <summary>
	/// 魔法石數值
	/// </summary>
	public UILabel stoneLabel;
	/// <summary>
	/// 金幣數值
	/// </summary>
	public UILabel goldLabel;
	/// <summary>
	/// Its sprite name is set in ChangeHelperButton from PublicString.elementSpriteString, indexed
	/// by the helper card's attribute.
	/// </summary>
	public UISprite elementIcon;	//屬性
	/// <summary>
	/// 右下角對話小圖示
	/// </summary>
	public UISprite msgIcon;
	/// <summary>
	/// 右下角的訊息文字
	/// </summary>
	public UILabel msgText;
	/// <summary>
	/// 禮物訊息框
	/// </summary>
	public UISprite msgGiftIcon;
	/// <summary>
	/// 訊息框的訊息Icon
	/// </summary>
	public UISprite msgNewsIcon;
	/// <summary>
	/// 左下角天使Icon遮罩
	/// </summary>
	public UISprite angelIconMask;			//左下角天使Icon
	/// <summary>
	/// 天使Icon
	/// </summary>
	public SkeletonAnimation angelIcon;
	/// <summary>
	/// _CheckAnnounceStatus turns all three ball effects off before enabling at most one: the news
	/// ball in the news state, the awards ball when a regular reward is ready.
	/// </summary>
	public GameObject l2DTimeBallEffect;
	public GameObject l2DAwardsBallEffect;
	public GameObject l2DNewsBallEffect;
	/// <summary>
	/// 天使Icon下的L2D特效容器
	/// </summary>
	public GameObject l2DEffectContainer;

	/// <summary>
	/// 體力無物質符號
	/// </summary>
	public UILabel lblStamina;
	//  包含數字、符號等
	public UILabel staminaLabel;
	/// <summary>
	/// Shown only when the bar is full or over-full: staminaLabel holds "/max" and staminaLabel2
	/// the current value, while lblStamina shows "current/max" when the bar is not full.
	/// </summary>
	public UILabel staminaLabel2;
	/// <summary>
	/// Receives the mm:ss text built in _timeStringB2; ShiftStaminaOrTime fades its alpha against
	/// staminaTextSprite.
	/// </summary>
	public UILabel staminaTimeLabel;		//体力恢复时间
	/// <summary>
	/// 體力Lv的容器
	/// </summary>
	public GameObject goStaminaLvlObj;
	/// <summary>
	/// 主頁面的新隊伍提示
	/// </summary>
	public UISprite newTeamIcon;
	/// <summary>
	/// 主頁面上的新卡片提示
	/// </summary>
	public UILabel newCardLabel;
	/// <summary>
	/// 合作祓邀請通知label
	/// </summary>
	public UILabel fdReuestLabel;
	public UILabel fdDrawLabel;		//合作祓召喚
	public UISprite rewardIcon;		//合作祓邀請通知按鈕
	public UISprite rewardIcon2;		//合作祓獎勵通知按鈕
	public UISprite drawCardEvent;
	public UISprite mailIcon;
	public GameObject cardButtonPrefab;
	/// <summary>
	/// If unassigned, UpdateUserData takes a button from the object pool; levelButton clicks are
	/// forwarded to it.
	/// </summary>
	public CardButton helperCardButton;		//使用者隊長
	public SimpleButton levelButton;
	public GameObject goHelperBtnHolder;		//用來放helperButton的容器
	public UISprite changeHelperEffect;
	public GameObject goLightEffect;
	/// <summary>
	/// The changeHelperEffect2 to changeHelperEffect11 groups are the per-case visuals of
	/// MoveOutChangeHelperCompleted, and each array must be at least as long as the count looped
	/// there: 2 for effect2 and effect10, 3 for effect4 and effect8, 6 for effect5 and effect7.
	/// </summary>
	public UITexture[] changeHelperEffect2; public UITexture changeHelperEffect3; public UITexture[] changeHelperEffect4;
	public UITexture[] changeHelperEffect5;
	public UITexture changeHelperEffect6;
	public UITexture[] changeHelperEffect7; public UITexture[] changeHelperEffect8;
	public EllipsoidParticleEmitter changeHelperEffect9; public EllipsoidParticleEmitter[] changeHelperEffect10;
	public ParticleSystem changeHelperEffect11;
	public UILabel cardCountLabel;
	/// <summary>
	/// Only element 0 is checked in isLeft; a touch dragging anything else closes the mini dialog.
	/// </summary>
	public SimpleButton[] expBtnArr;
	/// <summary>
	/// 拖动经验条会有拖尾显示
	/// </summary>
	bool _isDragExp;
	public UISprite miniDialog;
	public UILabel miniDialogText;
	// 动画的种类
	public int effectCount;
	/// <summary>
	/// 主角经验條
	/// </summary>
	public UISprite expBar;
	public UILabel expLabel;
	public List<Sprite> elementSpriteList;	//存储五行属性图片的List
	/// <summary>
	/// Gate for MoveOutChangeHelperCompleted: only while it is true does that method play an effect
	/// and refresh user data, and the method clears it afterwards.
	/// </summary>
	public bool isChangeHelper = false;
	public UISprite[] levelNumSpriteArr;
	// 數字時間轉換用string
	StringBuilder _timeStringB, _timeStringB2, _timeStringB3;
	/// <summary>
	/// 水裡面的氣泡粒子
	/// </summary>
	public ParticleSystem bubbleEffect;
	/// <summary>
	/// 水渲染貼圖
	/// </summary>
	public UITexture buddleTexture;
	/// <summary>
	/// 水裡貼圖
	/// </summary>
	public UISprite waterTexture;
	/// <summary>
	/// 體力的貼圖
	/// </summary>
	public UISprite staminaTextSprite;				//体力的贴图
	/// <summary>
	/// Up button: a click shifts the middle content, and a drag pulls the announcement dialog with
	/// _isFollowTouch true. The down button drags it with _isFollowTouch false.
	/// </summary>
	public SimpleButton dragUpButton;	//拖动通知之按钮
	public SimpleButton dragDownButton;	//拖动通知之按钮
	/// <summary>
	/// Set at BeginDrag by whichever button started the drag; it decides how DialogDragStart
	/// computes _deltaY.
	/// </summary>
	private bool _isFollowTouch;
	/// <summary>
	/// Local y of the dialog when fully open: half of the dialog widget's height minus the status
	/// bar height, e.g. (1136 - 40) / 2 = 548. The widget is found lazily on the dialog's first
	/// child and cached.
	/// </summary>
	private float _targetTopPosY { get
	{
		if(_dialogWidget == null)
		{
			_dialogWidget = dialog.transform.GetChild(0).GetComponent<UIWidget>();
		}
		float h = (_dialogWidget.height - GameTools.GetStatusBarHeight()) / 2.0f;
		return h;
	}}
	/// <summary>
	/// Local y at which the dialog's first child lines up with the bottom menu's first child: the
	/// current y minus the gap between those two points in the dialog's space. It is recomputed on
	/// every read because both objects move.
	/// </summary>
	private float _targetBottomPosY { get
	{
		float p1 = dialog.transform.InverseTransformPoint(dialog.transform.GetChild(0).position).y;
		float p2 = dialog.transform.InverseTransformPoint(bottomMenuController.transform.GetChild(0).position).y;
		float targetPosY = dialog.transform.localPosition.y - (p1 - p2);
		return targetPosY;
	}}	//底部按鈕最上端位置與畫面最下端位置距離
	/// <summary>
	/// Fixed start and closed position, below the visible area.
	/// </summary>
	private float _initPosY { get
	{
		return -600.0f;
	}}	//初始化位置
	public GameObject dialog;					//通知dialog物件Transform用
	private UIWidget _dialogWidget;				//dialog物件UIWidget組件
	public UISprite dialogBackground;			//dialog物件背景
	public GameObject topBlock;					//通知出來時把多餘畫面Block掉
	private int _dragCount = 0;					//拖動通知執行帧数计数
	private int _dialogHeight;					//通知背景图高度
	private bool _isFoulDrag;					//因為經驗條拖動而發生的DialogDrag Foul
	public bool isDragAnnoun;					//正在拖動通知
	/// <summary>
	/// Handle to the running coDialogDeactivate, kept so that a new drag or a second
	/// DialogDeactivate can stop it before it hides the dialog.
	/// </summary>
	private IEnumerator coDisableDialog;

	public BottomMenuController bottomMenuController;

	/// <summary>
	/// Seconds since the last stamina refresh.
	/// </summary>
	private float _timer;
	/// <summary>
	/// Seconds spent in the current TimeState.
	/// </summary>
	private float _timer2;
	//計算金錢變動用
	private int _lastCoin;
	private int _lastStone;
	/// <summary>
	/// True while _StartStaminaAnimation runs, so that Update does not overwrite the animated bar
	/// with the real value.
	/// </summary>
	private bool _isStaminaAnimation;
	/// <summary>
	/// Requests that the next ShowDialogCoroutine open the announcement dialog even when this is
	/// not the daily first login; cleared once it opens.
	/// </summary>
	public bool callAnnouncement;
	/// <summary>
	/// Each name gives the dwell time of its state: s3 lasts 3 s and s20 lasts 20 s, after which
	/// Update flips the state and calls ShiftStaminaOrTime.
	/// </summary>
	public enum TimeState
	{
		s3,
		s20,
	}
	private TimeState _currentTimeStae = TimeState.s3;

	/// <summary>
	/// Keeps only the first instance; a later copy leaves _instance untouched.
	/// </summary>
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
	}

	void Start ()
	{
		// Seeds the last-seen currency values so the first UpdateUserData animates only real
		// changes.
		_lastCoin = YPData.userData.gold;
		_lastStone = YPData.userData.stone;

		// "n0" formats with group separators and no decimals; SetCoinLabelValue then overwrites
		// goldLabel with its abbreviated format.
		stoneLabel.text = string.Format("{0:n0}", YPData.userData.stone);
		goldLabel.text = string.Format("{0:n0}", YPData.userData.gold);
		SetCoinLabelValue(YPData.userData.gold);
		//數字顯示更新初始化
		_timeStringB = new StringBuilder(_timeString);
		_timeStringB2 = new StringBuilder(_timeString2);
		_timeStringB3 = new StringBuilder(_timeString3);

		// Tapping the level area acts as a tap on the helper card button.
		levelButton.Init(GameTools.CreateCallback(()=>{helperCardButton.OnClick();}), (UnityEngine.EventSystems.EventTriggerType.PointerClick));

		// A click calls MenuController.ShiftMiddleContent with 2; the drag events below drive the
		// announcement dialog.
		dragUpButton.Init(new SimpleCallback(new CallbackData<int>(MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent, 2)), (UnityEngine.EventSystems.EventTriggerType.PointerClick));
		dragUpButton.AddCallback(GameTools.CreateCallback(()=>{_isFollowTouch = true; DialogDragStart(1.0f);}), (UnityEngine.EventSystems.EventTriggerType.BeginDrag));
		// On pointer down, a touch less than 35 screen pixels above the bottom edge marks the drag
		// as foul, so DialogDrag ignores it and DialogDragEnd snaps the dialog shut. If the dialog
		// is already showing, the flag is cleared.
		dragUpButton.AddCallback(GameTools.CreateCallback(()=>{if(UICamera.currentTouch.pos.y < 35.0f) { Debug.Log("Foul"); _isFoulDrag = true; } else { Debug.Log("Not Foul1"); _isFoulDrag = false; } if(AnnouncementDialog.GetInstance().isShowing) { Debug.Log("Not Foul2"); _isFoulDrag = false; }}), (UnityEngine.EventSystems.EventTriggerType.PointerDown));
		dragUpButton.AddCallback(GameTools.CreateCallback(()=>{DialogDrag(1.0f);}), (UnityEngine.EventSystems.EventTriggerType.Drag));
		dragUpButton.AddCallback(GameTools.CreateCallback(()=>{DialogDragEnd();}), (UnityEngine.EventSystems.EventTriggerType.EndDrag));

		// With _isFollowTouch false, DialogDragStart keeps the existing offset between finger and
		// dialog instead of snapping the dialog under the finger.
		dragDownButton.Init(GameTools.CreateCallback(()=>{_isFollowTouch = false; DialogDragStart(1.0f);}), (UnityEngine.EventSystems.EventTriggerType.BeginDrag));
		dragDownButton.AddCallback(GameTools.CreateCallback(()=>{DialogDrag(1.0f);}), (UnityEngine.EventSystems.EventTriggerType.Drag));
		dragDownButton.AddCallback(GameTools.CreateCallback(()=>{DialogDragEnd();}), (UnityEngine.EventSystems.EventTriggerType.EndDrag));

		changeHelperEffect.gameObject.SetActive(false);
		// Read by MoveOutChangeHelperCompleted when it chooses an effect.
		effectCount = 5;

		dialog.GetComponent<AnnouncementDialog>().RefreshContent();

		// 角色的renderque
		RenderQUpdate rq = angelIcon.gameObject.AddComponent<RenderQUpdate>();
		rq.renderer = angelIcon.GetComponent<MeshRenderer>();
		rq.rq=2765;

		// Clears the stamina texts; ResetStaminaBar fills in whichever ones match the current
		// state.
		if(lblStamina != null)
		{
			lblStamina.text = string.Empty;
		}
		if(staminaLabel != null)
		{
			staminaLabel.text = string.Empty;
		}
		if(staminaLabel2 != null)
		{
			staminaLabel2.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Update body stat (hp and name).
	/// </summary>
	public void Update()
	{
		// Both timers use unscaled time, so they keep running if Time.timeScale changes.
		_timer += Time.unscaledDeltaTime;
		_timer2 += Time.unscaledDeltaTime;

		// Once per second the bar is rebuilt from fillStaminaInSecond, unless the stamina
		// animation currently owns it.
		if(_timer >= 1.0f)
		{
			// 當體力轉換的時候不使用這個來更新血量計算
			if(!_isStaminaAnimation && YPData.userData != null)
			{
				ResetStaminaBar(YPData.userData.fillStaminaInSecond);
			}

			_timer = 0;
			staminaTextSprite.MakePixelPerfect();
		}

		// After 3 s in s3, the state becomes s20 and ShiftStaminaOrTime fades the name in and
		// shows the recovery timer. After 20 s in s20, it returns to s3 and shows the status and
		// the stamina caption. The state is changed before the call, so the call sees the new
		// state.
		switch(_currentTimeStae)
		{
		case TimeState.s3:
			if(_timer2 >= 3.0f)
			{
				// 切換時間過了3秒之後就變成20秒，顯示讀條
				_currentTimeStae = TimeState.s20;
				ShiftStaminaOrTime();
				_timer2 = 0;
			}
			break;
		case TimeState.s20:
			if(_timer2 >= 20.0f)
			{
				// 切換時間過了20秒之後就變成3秒，顯示體力
				_currentTimeStae = TimeState.s3;
				ShiftStaminaOrTime();
				_timer2 = 0;
			}
			break;
		}

		// Each frame, topBlock is made to match the announcement dialog's isShowing, and it is
		// inactive when no dialog instance exists.
		if((AnnouncementDialog.GetInstance() == null || !AnnouncementDialog.GetInstance().isShowing) && topBlock.gameObject.activeSelf)
		{
			topBlock.gameObject.SetActive(false);
		}
		else if(AnnouncementDialog.GetInstance() != null && AnnouncementDialog.GetInstance().isShowing && !topBlock.gameObject.activeSelf)
		{
			topBlock.gameObject.SetActive(true);
		}

		_CheckAnnounceStatus();
	}

	// 檢查announce 的狀態, 決定首頁狀態顯示與否
	private void _CheckAnnounceStatus()
	{
		if(Live2DManager.GetInstance() != null)
		{
			// News data waiting: shows the news icon and ball effect and plays the reward
			// expression once on entry. It also closes any showing L2D message on every frame.
			if(Live2DManager.GetInstance().dvStatus == L2DDVStatus.HasData)
			{
				if(!msgNewsIcon.gameObject.activeSelf)
				{
					msgText.gameObject.SetActive(false);
					msgText.text = "NEWS";
					msgText.effectColor = Live2DManager.GetInstance().blueTextOutline;
					msgGiftIcon.gameObject.SetActive(false);
					msgNewsIcon.gameObject.SetActive(true);
					l2DTimeBallEffect.SetActive(false);
					l2DAwardsBallEffect.SetActive(false);
					l2DNewsBallEffect.SetActive(true);
					if(Live2DManager.GetInstance() != null)
					{
						Live2DManager.GetInstance().PlayL2DExpression("rewardV2", L2DExpressionColor.Yellow);
					}
				}
				// 有新聞來了 做關閉動作
				if(L2DMessage.GetInstance() != null && L2DMessage.GetInstance().isShowing)
				{
					L2DMessage.GetInstance().Close();
				}
			}
			else
			{
				// A new remaining-time text rebuilds the bubble. So does leaving the news state,
				// because that branch leaves "NEWS" in msgText.
				if(msgText.text != Live2DManager.GetInstance().regularRewardRemainTime)
				{
					msgText.gameObject.SetActive(true);
					msgNewsIcon.gameObject.SetActive(false);
					msgText.text = Live2DManager.GetInstance().regularRewardRemainTime;
					l2DTimeBallEffect.SetActive(false);
					l2DAwardsBallEffect.SetActive(false);
					l2DNewsBallEffect.SetActive(false);
					// The outline colour encodes urgency: blue for hours, red for minutes, yellow
					// for seconds. When the reward is ready, the text is hidden and the gift icon
					// is shown instead.
					switch(Live2DManager.GetInstance().regulareRewardStatus)
					{
					case L2DRegularRewardStatus.TimeToGet:
						msgText.effectColor = Live2DManager.GetInstance().blueTextOutline;
						msgText.gameObject.SetActive(false);
						msgGiftIcon.gameObject.SetActive(true);
						if(Live2DManager.GetInstance() != null)
						{
							Live2DManager.GetInstance().PlayL2DExpression("rewardV2", L2DExpressionColor.Yellow);
						}
						break;
					case L2DRegularRewardStatus.Hours:
						msgText.effectColor = Live2DManager.GetInstance().blueTextOutline;
						msgText.gameObject.SetActive(true);
						msgGiftIcon.gameObject.SetActive(false);
						break;
					case L2DRegularRewardStatus.Minutes:
						msgText.effectColor = Live2DManager.GetInstance().redTextOutline;
						msgText.gameObject.SetActive(true);
						msgGiftIcon.gameObject.SetActive(false);
						break;
					case L2DRegularRewardStatus.Seconds:
						msgText.effectColor = Live2DManager.GetInstance().yellowTextOutline;
						msgText.gameObject.SetActive(true);
						msgGiftIcon.gameObject.SetActive(false);
						break;
					default:
						msgText.effectColor = Live2DManager.GetInstance().blueTextOutline;
						msgText.gameObject.SetActive(true);
						msgGiftIcon.gameObject.SetActive(false);
						break;
					}
				}

				// With a reward ready, the angel message is shown only on the Quest1 view of the
				// main menu, and only when neither it nor the Live2D view is already showing. The
				// awards ball appears unless the start view or the card view is up.
				if(Live2DManager.GetInstance().regulareRewardStatus == L2DRegularRewardStatus.TimeToGet && MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().currentMCO != null)
				{
					if((!Live2DManager.GetInstance().isShowing && MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Quest1 && Live2DManager.GetInstance().isMainMenu && !L2DMessage.GetInstance().isShowing))
					{
						// 主角界面才要執行顯示天使
						L2DMessage.GetInstance().Show();
					}

					if (!l2DAwardsBallEffect.activeSelf
						&& MenuSceneSingleton<MenuController>.GetInstance().currentView != MenuContent.Start  // 起始頁面不要秀
						&&  MenuSceneSingleton<CardView>.GetInstance() != null && !MenuSceneSingleton<CardView>.GetInstance().isShowing)
					{
						l2DAwardsBallEffect.SetActive(true);
					}
				}
			}
		}
		else
		{
			// No Live2DManager: clears the bubble and turns every ball effect off.
			msgText.text = string.Empty;
			msgText.effectColor = new Color(0.58f, 0.83f, 1.0f);
			msgText.gameObject.SetActive(false);
			msgGiftIcon.gameObject.SetActive(false);
			l2DTimeBallEffect.SetActive(false);
			l2DAwardsBallEffect.SetActive(false);
			l2DNewsBallEffect.SetActive(false);
		}
	}

	/// <summary>
	/// 更新使用者資料
	/// </summary>
	public void UpdateUserData()
	{
		UserData userData = YPData.userData;
		levelLabel.text = userData.lv.ToString();
		userNameLabel.text = userData.displayName;
		// Adds MainMenuUserName to the name label's parent if it is missing, and hands it both
		// labels for the name/status alternation.
		nameSwitcher = NGUITools.AddMissingComponent<MainMenuUserName>(userNameLabel.transform.parent.gameObject);
		nameSwitcher.SetLabel(userNameLabel, userStatusLabel);

		//更新新隊伍提醒
		UpdateTeamReminder();

		//更新卡片數量提醒
		UpdateCardReminder();

		//同僚要求偵測
		UpdateSocialReminder();

		drawCardEvent.gameObject.SetActive(false);
		// The draw-event badge shows if any event shop message is a shop or lucky-draw event and
		// the current time is inside its window. Start and end are shifted by LocalTimezone hours
		// times 3600, e.g. +8 adds 28800 seconds. The loop stops at the first match.
		if(YPData.eventShopMessageArr != null && YPData.eventShopMessageArr.Length > 0)
		{
			for(int i = 0 ; i < YPData.eventShopMessageArr.Length ; i ++)
			{
				//判斷召喚
				bool blockWithTimeZone = GameTools.CheckWithInDateTime(YPData.eventShopMessageArr[i].startTime + ServerTime.LocalTimezone * 60L * 60L, YPData.eventShopMessageArr[i].endTime + ServerTime.LocalTimezone * 60L * 60L);
				if(blockWithTimeZone)
				{
					if(YPData.eventShopMessageArr[i].isShopEvent || YPData.eventShopMessageArr[i].isLuckyDrawEvent)
					{
						drawCardEvent.gameObject.SetActive(true);
						break;
					}
				}
			}
		}

		int fdPointCount = (int)((float)YPData.userData.friendPoint / (float)YPData.globalSettings.friendPointForOneDraw);
		fdDrawLabel.gameObject.SetActive(false);

		if(MenuSceneSingleton<WorldMapController>.GetInstance() != null)
		{
			MenuSceneSingleton<WorldMapController>.GetInstance().UpdateStaminaText();
		}

		// fdDrawLabel has just been hidden, so an active event badge takes that label's place;
		// otherwise the badge goes to the fixed spot (-27.2, 37).
		if(!fdDrawLabel.gameObject.activeSelf && drawCardEvent.gameObject.activeSelf)
		{
			drawCardEvent.gameObject.transform.localPosition = fdDrawLabel.gameObject.transform.localPosition;
		}
		else
		{
			drawCardEvent.gameObject.transform.localPosition = new Vector3(-27.2f, 37f, 0);
		}

		// Only changed amounts animate: gold through StartChangeCoinLabel, stone through
		// AnimationHelper with 6 steps of 0.06 s.
		if(_lastCoin != userData.gold)
		{
			StartCoroutine(StartChangeCoinLabel(_lastCoin, userData.gold));
		}

		if(_lastStone != userData.stone)
		{
			AnimationHelper.ChangeValueLabel(stoneLabel, _lastStone, userData.stone, string.Empty, string.Empty, true, 6, 0.06f);
		}

		//主角經驗條
		float expPercentage = userData.expPercentage;
		// Fill is mapped into 0.05 to 0.95 so that any progress shows a sliver: 50% gives 0.05 +
		// 0.45 = 0.5, while below 1% the bar is empty.
		if(expPercentage < 0.01f)
		{
			expBar.fillAmount = 0;
		}
		else
		{
			expBar.fillAmount = 0.05f + expPercentage * 0.9f;
		}
		//%數字
		_timeString = "/" + userData.maxStamina;
		// The cast truncates, so 0.999 shows as 99%.
		expPercentage *= 100;
		expLabel.text = (int)expPercentage + "%";

		// 主角菜單
		if(helperCardButton == null)
		{
			// Pool id 1 supplies a card button parented to goHelperBtnHolder when none is assigned
			// yet.
			GameObject cardBtnObj = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(1,goHelperBtnHolder,true);
			helperCardButton = cardBtnObj.GetComponent<CardButton>();
		}
		helperCardButton.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

		// Stored last, so the next call animates from the values now on screen.
		_lastCoin = userData.gold;
		_lastStone = userData.stone;
	}

	/// <summary>
	/// 更新隊伍提醒
	/// </summary>
	public void UpdateTeamReminder()
	{
		UserData userData = YPData.userData;

		// Hidden first, then shown for any positive newTeam count.
		newTeamIcon.gameObject.SetActive(false);
		if(userData.newTeam > 0)
		{
			newTeamIcon.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 更新卡片提醒
	/// </summary>
	public void UpdateCardReminder()
	{
		UserData userData = YPData.userData;

		bool showNewCardLabel = false;
		newCardLabel.gameObject.SetActive(false);
		// Badge text: 1 to 99 shows the count, 100 or more shows "99+", and zero keeps the badge
		// hidden.
		if(userData.newCardList.Count > 0 && userData.newCardList.Count < 100)
		{
			newCardLabel.text = userData.newCardList.Count.ToString();
			showNewCardLabel = true;
		}
		else if(userData.newCardList.Count >= 100)
		{
			newCardLabel.text = "99+";
			showNewCardLabel = true;
		}

		if(showNewCardLabel)
		{
			newCardLabel.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 更新社交提醒
	/// </summary>
	public void UpdateSocialReminder()
	{
		UserData userData = YPData.userData;

		// Unread messages take priority: the mail icon replaces the friend badge. Otherwise new
		// friends and requests are summed, e.g. 60 + 45 = 105 shows "99+".
		if(userData.newMessage > 0)
		{
			fdReuestLabel.gameObject.SetActive(false);
			fdReuestLabel.text = string.Empty;
			mailIcon.gameObject.SetActive(true);
		}
		else
		{
			mailIcon.gameObject.SetActive(false);
			int newFriendCount = YPData.userData.newFriend;
			int addfriendrequest = YPData.userData.newFdRequest;
			int showCount = newFriendCount + addfriendrequest;
			if(showCount > 0 && showCount < 100)
			{
				fdReuestLabel.gameObject.SetActive(true);
				fdReuestLabel.text = showCount.ToString();
			}
			else if(showCount >= 100)
			{
				fdReuestLabel.gameObject.SetActive(true);
				fdReuestLabel.text = "99+";
			}
			else
			{
				fdReuestLabel.gameObject.SetActive(false);
			}
		}

		if(userData.newMissionReward > 0 || userData.newReward > 0)
		{
			rewardIcon.gameObject.SetActive(true);
			rewardIcon.spriteName = "icon_gift";
		}
		else
		{
			rewardIcon.gameObject.SetActive(false);
		}

		//mission按鈕上調整
		if(!fdReuestLabel.gameObject.activeSelf && rewardIcon.gameObject.activeSelf)
		{
			rewardIcon.gameObject.transform.localPosition = fdReuestLabel.gameObject.transform.localPosition;
		}
		else
		{
			rewardIcon.gameObject.transform.localPosition = new Vector3(-27.2f, 37f, 0);
		}
	}

	/// <summary>
	/// 更改主角頭像
	/// </summary>
	public void ChangeHelperButton()
	{
		UserData userData = YPData.userData;

		CardButtonData cardButtonData = new CardButtonData();

		// Tapping the helper icon opens MonsterProfileController's helper profile.
		cardButtonData.callback = GameTools.CreateCallback(MenuSceneSingleton<MonsterProfileController>.GetInstance().ShowHelperProfile);
		cardButtonData.card = userData.helperCard;
		cardButtonData.type = CardButtonType.HelperMonster;

		helperCardButton.InitIconOnly(cardButtonData, cardButtonData.callback);

		// Swaps the icon material's shader for the clipped transparent NGUI shader, looked up by
		// name; Shader.Find only returns shaders that are included in the build.
		if(helperCardButton.monsterIcon != null && helperCardButton.monsterIcon.material.shader != null)
		{
			helperCardButton.monsterIcon.material.shader = Shader.Find("Hidden/Unlit/Transparent Colored (TextureClip)");
		}
			
		// Indexes the element sprite table by the attribute's integer value, so the table order
		// must follow the enum.
		elementIcon.spriteName = PublicString.elementSpriteString[(int)userData.helperCard.attribute];
	}

	/// <summary>
	/// Steps goldLabel from oldValue to newValue in at most frameCount steps, waiting
	/// framePerSecond seconds after each. Small changes use one step per unit, e.g. 100 to 103
	/// takes 3 steps, and an unchanged value takes none. Step i uses fraction (i+1)/frameCount, so
	/// the last step uses fraction 1.
	/// </summary>
	public IEnumerator StartChangeCoinLabel( int oldValue, int newValue, int frameCount = 6, float framePerSecond = 0.06f)
	{
		if(Mathf.Abs(newValue - oldValue) < frameCount)
		{
			frameCount = Mathf.Abs(newValue - oldValue);
		}

		for(int i = 0 ; i < frameCount ; i ++)
		{
			int value = (int)GameMaths.Linear(oldValue, newValue, (i+1.0f) / frameCount);
			SetCoinLabelValue(value);
			yield return new WaitForSeconds(framePerSecond);
		}
	}

	public void SetCoinLabelValue(int value)
	{
		double setValue = value;
		goldLabel.text = FormatNumber(setValue);
	}

	//数字格式化
	public string FormatNumber(double _value, bool _needComma = true)
	{
		// Values of a million or more (log base 1000 of at least 2) are cut to the leading group
		// plus an M, B or T suffix, keeping up to three digits: 1,234,567 gives "1.23M",
		// 12,345,678 gives "12.3M", 123,456,789 gives "123M". Smaller values keep the N0 text,
		// e.g. "45,600". Splitting on ',' relies on N0 using commas as the group separator.
		string numString = _value.ToString("N0");
		int index = (int)Math.Floor(Math.Log(_value, 1000));

		if (index > 1)
		{
			string pre = GetNumberFormatingSymbol(index);
			string[] splitNum = numString.Split(',');
			numString = splitNum[0];

			if (numString.Length < 3)
			{
				switch (numString.Length)
				{
					case 1: numString = numString + "." + splitNum[1].Remove(2); break;
					case 2: numString = numString + "." + splitNum[1].Remove(1); break;
				}
			}

			numString += pre;
		}

		// Stripping separators only changes values below a million, since abbreviated text has
		// none left.
		return _needComma ? numString : numString.Replace(",", string.Empty);
	}

	/// <summary>
	/// _index counts thousands groups: 2 is millions, 3 billions, 4 trillions. Other values get no
	/// suffix.
	/// </summary>
	private string GetNumberFormatingSymbol(int _index)
	{
		switch (_index)
		{
			case 0: return string.Empty;
			case 1: return string.Empty;
			case 2: return "M";
			case 3: return "B";
			case 4: return "T";
			default: return string.Empty;
		}
	}

	/// <summary>
	/// Same mapping as the exp bar in UpdateUserData: below 0.01 the bar is empty, otherwise the
	/// fill is 0.05 + 0.9 × percent.
	/// </summary>
	public void SetExpBar(float percent)
	{
		if(percent < 0.01f)
		{
			expBar.fillAmount = 0;
		}
		else
		{
			expBar.fillAmount = 0.05f + percent * 0.9f;
		}
	}
	
	//体力
	int _lastS = -1000;
	/// <summary>
	/// Placeholders whose lengths size the StringBuilders created in Start.
	/// </summary>
	string _timeString = "/XXX";
	string _timeString2 = "XX:XX";
	string _timeString3 = "XXX";
	/// <summary>
	/// Last stamina written into _timeString3; that string is rebuilt only when stamina changes.
	/// </summary>
	int _lastStamina = -1;
	Vector3 _wavePos = new Vector3(0, 0, 0);	//水貼圖顯示位置

	//體力顯示邏輯
	public void ResetStaminaBar(int second, bool forceUpdate = false)
	{
		staminaTextSprite.MakePixelPerfect();

		if(YPData.userData == null)
		{
			return;
		}

		UserData userData = YPData.userData;

		int lastS = 0;
		//没满体力，则做时间上的初始化
		if(userData.stamina < userData.maxStamina)
		{
			// second is the time until the whole bar is full; subtracting the recharge time of
			// every point after the next one leaves the countdown to the next point. E.g. max 50,
			// stamina 45, 180 s per point, 1000 s to full: 1000 - 4 × 180 = 280 s. A full bar
			// leaves lastS at 0.
			lastS = second - (userData.maxStamina - userData.stamina - 1) * userData.rechargeStaminaInSecond;
		}

		// Redraws only when the countdown changed or forceUpdate is set, so the once-per-second
		// call from Update usually does nothing more.
		if(_lastS != lastS || forceUpdate)
		{
			_lastS = lastS;

			//体力回复文字处理
			if(userData.stamina < userData.maxStamina)
			{
				if(!lblStamina.gameObject.activeSelf)
				{
					lblStamina.gameObject.SetActive(true);
				}

				if(staminaLabel.gameObject.activeSelf)
				{
					staminaLabel.gameObject.SetActive(false);
				}

				if(staminaLabel2.gameObject.activeSelf)
				{
					staminaLabel2.gameObject.SetActive(false);
				}

				//恢复时间
				TimeSpan t = TimeSpan.FromSeconds(lastS);

				//只有在集领数变动时更动
				int stamina = userData.stamina;
				if(_lastStamina != stamina)
				{
					_lastStamina = stamina;
					_timeString3 = stamina.ToString();
				}

				//重新绑一次血量
				_timeString = "/" + userData.maxStamina;

				float percent = (float)userData.stamina / (float)userData.maxStamina;

				char m, m2, s, s2;
				// Builds mm:ss digit by digit, adding 48 (the code of '0') to each digit and
				// writing at indexes 0, 1, 3 and 4 so the ':' at 2 is kept. For 280 s,
				// TotalMinutes is 4.67, giving '0' and '4', and the 40 seconds give '4' and '0':
				// "04:40".
				m = (char)(ushort)(t.TotalMinutes / 10 + 48);
				m2 = (char)(ushort)(t.TotalMinutes % 10 + 48);
				s = (char)(ushort)(t.Seconds / 10 + 48);
				s2 = (char)(ushort)(t.Seconds % 10 + 48);
				int index = 0;
				index = 0;
				_timeStringB2[index] = m; index++;
				_timeStringB2[index] = m2; index +=2;
				_timeStringB2[index] = s; index++;
				_timeStringB2[index] = s2;
				string labelStr = string.Format("{0}/{1}", userData.stamina, userData.maxStamina);
				lblStamina.text = labelStr;
				staminaTimeLabel.text = _timeStringB2.ToString();
				staminaTextSprite.spriteName = "text_hp";
				staminaTextSprite.MakePixelPerfect();
				//设置水的位置
				waterTexture.fillAmount = percent * 0.9f;

				// 水量不到四成時停止氣泡
				if(bubbleEffect.enableEmission)
				{
					// Bubble emission toggles at 40% fill: it stops at 40% or less and restarts
					// above 40%. The flag is written only when it changes.
					if(percent <= 0.4f)
					{
						bubbleEffect.enableEmission = false;
					}
				}
				else
				{
					if(percent > 0.4f)
					{
						bubbleEffect.enableEmission = true;
					}
				}

				//噴水動畫會用
				bubbleEffect.startSpeed = 0.045f * percent;

				//調整波浪圖用
				percent = 1.0f - percent;
				// percent now holds the empty share, clamped to 0 to 1. The wave y runs from 45
				// when full down to -40 when empty, e.g. half full gives 45 - 42.5 = 2.5.
				if(percent < 0)
				{
					percent = 0;
				}
				if(percent > 1)
				{
					percent = 1;
				}
				_wavePos.y = 45.0f - 85.0f*percent;
			}
			// 满体力处理
			else
			{
				if(lblStamina.gameObject.activeSelf)
				{
					lblStamina.gameObject.SetActive(false);
				}
				if(!staminaLabel.gameObject.activeSelf)
				{
					staminaLabel.gameObject.SetActive(true);
				}
				if(!staminaLabel2.gameObject.activeSelf)
				{
					staminaLabel2.gameObject.SetActive(true);
				}

				staminaLabel.text = "/" + userData.maxStamina;
				staminaLabel2.text = userData.stamina.ToString();
				// Stamina above the maximum turns the bottom gradient red; at exactly the maximum
				// it is blue.
				if(userData.stamina > userData.maxStamina)
				{
					staminaLabel2.gradientBottom = new Color(1.0f, 0, 0);
				}
				else
				{
					staminaLabel2.gradientBottom = new Color(0, 0.78125f, 1.0f);
				}

				waterTexture.fillAmount = 1;
				_wavePos.y = 45.0f;
				bubbleEffect.startSpeed = 0.08f;

				staminaTimeLabel.text = string.Empty;
				staminaTextSprite.alpha = 1.0f;
				staminaTimeLabel.alpha = 0.0f;
				staminaTextSprite.spriteName = "text_fullhp";
				staminaTextSprite.MakePixelPerfect();
			}

			// Both labels are placed at x = -(staminaLabel.width - total / 2). E.g. widths 60 and
			// 40 give a total of 100 and x = -(60 - 50) = -10.
			float allW = staminaLabel.width + staminaLabel2.width;
			float startW = staminaLabel.width - allW/2.0f;
			staminaLabel.transform.localPosition = new Vector3(-startW, staminaLabel.transform.localPosition.y, 0);
			staminaLabel2.transform.localPosition = new Vector3(-startW, staminaLabel2.transform.localPosition.y, 0);
		}
	}

	/// <summary>
	/// 開始體力回復動畫
	/// </summary>
	public void StaminaAnimation(int startStaminaInSecond)
	{
		StartCoroutine(_StartStaminaAnimation(startStaminaInSecond));
	}

	/// <summary>
	/// Interpolates the countdown from startStaminaInSecond to the current fillStaminaInSecond over
	/// 0.5 s of scaled time, redrawing every frame. After one more frame it draws the final value,
	/// then hands the bar back to Update.
	/// </summary>
	private IEnumerator _StartStaminaAnimation(int startStaminaInSecond)
	{
		_isStaminaAnimation = true;

		float timeDelta = 0.0f;
		int targetStaminaInSecond = YPData.userData.fillStaminaInSecond;

		while(timeDelta < 0.5f)
		{
			int second = (int)GameMaths.Linear(startStaminaInSecond, targetStaminaInSecond, timeDelta / 0.5f);
			ResetStaminaBar(second);
			yield return 1;
			timeDelta += Time.deltaTime;
		}

		yield return 1;
		ResetStaminaBar(YPData.userData.fillStaminaInSecond);

		_isStaminaAnimation = false;
	}

	/// <summary>
	/// Called by Update after it has changed _currentTimeStae. With a full bar, the caption is set
	/// visible and the timer hidden directly instead of fading, since there is no countdown to
	/// show.
	/// </summary>
	public void ShiftStaminaOrTime()
	{
		switch(_currentTimeStae)
		{
		case TimeState.s3:
			if(nameSwitcher != null)
			{
				nameSwitcher.FadeToStatus();
			}
			if(YPData.userData != null && YPData.userData.stamina >= YPData.userData.maxStamina)
			{
				staminaTextSprite.alpha = 1.0f;
				staminaTimeLabel.alpha = 0.0f;
			}
			else
			{
				AnimationHelper.FadeUIWidget(staminaTextSprite, 0.0f, 1.0f, 0.5f);
				AnimationHelper.FadeUIWidget(staminaTimeLabel, 1.0f, 0.0f, 0.5f);
			}
			break;
		case TimeState.s20:
			if(nameSwitcher != null)
			{
				nameSwitcher.FadeToName();
			}
			if(YPData.userData != null && YPData.userData.stamina >= YPData.userData.maxStamina)
			{
				staminaTextSprite.alpha = 1.0f;
				staminaTimeLabel.alpha = 0.0f;
			}
			else
			{
				AnimationHelper.FadeUIWidget(staminaTextSprite, 1.0f, 0.0f, 0.5f);
				AnimationHelper.FadeUIWidget(staminaTimeLabel, 0.0f, 1.0f, 0.5f);
			}
			break;
		}
	}

	/// <summary>
	/// 打開更換主角畫面
	/// </summary>
	public void ShowChangeHelper()
	{
		UserData userData = YPData.userData;
		List<CardButtonData> cardList = new List<CardButtonData>();

		foreach(KeyValuePair<int, Card> pair in userData.cardDic)
		{
			CardButtonData cardButtonData = new CardButtonData(pair.Value, true);
			cardList.Add(cardButtonData);
		}

		cardCountLabel.text = userData.cardDic.Count + "/" + userData.maxInventorySize;

		CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, null, null, cardList);
	}

	/// <summary>
	/// 更改主角動畫執行後UpdateUserData
	/// </summary>
	public void MoveOutChangeHelperCompleted()
	{
		if(isChangeHelper)
		{
			effectCount ++;

			if(effectCount > 9)
			{
				effectCount = 6;
			}
			effectCount = 10;

			// Each case is one helper-change visual. Cases 6 to 10 also swap the helper icon
			// through ChangeHelperButton, either at once or from a delayed callback; cases 1 to 5
			// only play effects.
			switch(effectCount)
			{
			case 1:
				// Two textures fade in to 0.7 alpha and then fade out, and each is hidden when its
				// fade-out completes.
				for(int count = 0; count < 2; ++count)
				{
					changeHelperEffect2[count].gameObject.SetActive(true);

					UITexture effect = changeHelperEffect2[count];
					AnimationHelper.FadeUIWidget(effect, 0,0.7f, 0.5f, 0, EaseType.Default, GameTools.CreateCallback(()=>{AnimationHelper.FadeUIWidget(effect, 0.7f,0, 0.5f, 1, EaseType.Default, GameTools.CreateCallback(()=>{effect.gameObject.SetActive(false);}));}));
				}
				break;
			case 2:
				// Scales from zero to 2 over 0.6 s while flashing in, then fades out and hides.
				changeHelperEffect3.gameObject.SetActive(true);
				changeHelperEffect3.gameObject.transform.localScale = Vector3.zero;

				Hashtable scaleTable = MHTween.TableSet7(new Vector3(2, 2, 2), 0.6f, GoEaseType.CubicOut);
				MHTween.Do(changeHelperEffect3.gameObject, TweenAction.ScaleTo, scaleTable);

				AnimationHelper.FadeUIWidget(changeHelperEffect3, 0.0f, 1, 0.06f, 0.0f, EaseType.Default, GameTools.CreateCallback(()=>{AnimationHelper.FadeUIWidget(changeHelperEffect3, 1,0, 0.3f, 0.2f, EaseType.Default, GameTools.CreateCallback(()=>{changeHelperEffect3.gameObject.SetActive(false);}));}));
				break;
			case 3:
				// Three textures scale up from zero, each started count × 0.5 s later than the
				// previous, and each is hidden when its fade ends.
				for(int count = 0; count < 3; ++count)
				{
					UITexture effect = changeHelperEffect4[count];
					effect.gameObject.SetActive(true);
					effect.gameObject.transform.localScale = Vector3.zero;
					effect.alpha = 1.0f;

					Hashtable ht2 = MHTween.TableSet7(new Vector3(1f, 1f, 1f), 1.0f, GoEaseType.CubicOut);
					GameTools.DoAction(()=>{
						MHTween.Do(effect.gameObject, TweenAction.ScaleTo, ht2);
					}, count * 0.5f);

					AnimationHelper.FadeUIWidget(effect, 1, 0, 0.6f, count * 0.5f + 0.1f, EaseType.Default, GameTools.CreateCallback(()=>{effect.gameObject.SetActive(false);}));
				}
				break;
			case 4:
				for(int count = 0; count < 6; ++count)
				{
					UITexture effect = changeHelperEffect5[count];
					effect.gameObject.SetActive(true);
					AnimationHelper.FadeUIWidget(effect, 0.0f, 1, 0.3f, 0.0f, EaseType.Default, GameTools.CreateCallback(()=>{AnimationHelper.FadeUIWidget(effect, 1,0, 0.3f, 1, EaseType.Default, GameTools.CreateCallback(()=>{effect.gameObject.SetActive(false);}));}));
				}
				break;
			case 5:
				changeHelperEffect6.gameObject.SetActive(true);
				AnimationHelper.FadeUIWidget(changeHelperEffect6, 0.0f, 1, 0.3f, 0.0f, EaseType.Default, GameTools.CreateCallback(()=>{AnimationHelper.FadeUIWidget(changeHelperEffect6, 1,0, 0.3f, 1, EaseType.Default, GameTools.CreateCallback(()=>{changeHelperEffect6.gameObject.SetActive(false);}));}));
				break;
			case 6:
				// Six textures start 75 units above the centre and move to it over 1 s; each
				// arrival fades its texture and swaps the helper icon.
				for(int count = 0; count < 6; ++count)
				{
					UITexture effect = changeHelperEffect7[count];
					effect.alpha = 1.0f;
					changeHelperEffect7[count].gameObject.SetActive(true);
					effect.transform.localPosition = new Vector3(0, 75, 0);

					Hashtable ht = MHTween.TableSet5(Vector3.zero, 1f, true, GoEaseType.Linear);
					MHTween.Do(effect.gameObject, TweenAction.MoveTo, ht, null, GameTools.CreateCallback(()=>{
						AnimationHelper.FadeUIWidget(effect, 1, 0, 0.5f, 0.5f);
						MenuSceneSingleton<MenuMainController>.GetInstance().ChangeHelperButton();
					}));
				}
				break;
			case 7:
				// Three textures stretch horizontally from 0 to 6, staggered by 0.2 s, and the
				// helper icon is swapped 1 s later, once per texture.
				for(int count = 0; count < 3; ++count)
				{
					UITexture effect = changeHelperEffect8[count];
					effect.alpha = 1.0f;
					effect.gameObject.SetActive(true);
					effect.transform.localScale = new Vector3(0, 2, 2);

					Hashtable ht = MHTween.TableSet7(new Vector3(6, 2, 2), 0.5f, GoEaseType.CubicIn);
					GameTools.DoAction(()=>{
						MHTween.Do(effect.gameObject, TweenAction.ScaleTo, ht);
					}, count * 0.2f);

					AnimationHelper.FadeUIWidget(effect, 1, 0, 0.5f, 1, EaseType.Default, GameTools.CreateCallback(()=>{effect.gameObject.SetActive(false);}));

					GameTools.DoAction(()=>{
						MenuSceneSingleton<MenuMainController>.GetInstance().ChangeHelperButton();
					}, 1);
				}
				break;
			case 8:
				// The icon changes at once, particles emit for 0.5 s, and the emitter is hidden 1
				// s after emission stops.
				changeHelperEffect9.gameObject.SetActive(true);
				changeHelperEffect9.emit = true;
				ChangeHelperButton();
				GameTools.DoAction(()=>{
					changeHelperEffect9.emit = false;
					GameTools.DoAction(()=>{
						changeHelperEffect9.gameObject.SetActive(false);
					}, 1);
				}, 0.5f);
				break;
			case 9:
				MenuSceneSingleton<MenuMainController>.GetInstance().ChangeHelperButton();
				// Both emitters burst for 0.1 s and are hidden after 1 s.
				changeHelperEffect10[0].gameObject.SetActive(true);
				changeHelperEffect10[1].gameObject.SetActive(true);
				changeHelperEffect10[0].emit = true;
				changeHelperEffect10[1].emit = true;
				GameTools.DoAction(()=>{
					changeHelperEffect10.ForEach((EllipsoidParticleEmitter e) => { e.emit = false; });
				}, 0.1f);
				GameTools.DoAction(()=>{
					changeHelperEffect10.ForEach((EllipsoidParticleEmitter e) => { e.gameObject.SetActive(false); });
				}, 1f);
				break;
			case 10:
				// The particle system object stays active for 3 s.
				MenuSceneSingleton<MenuMainController>.GetInstance().ChangeHelperButton();
				changeHelperEffect11.gameObject.SetActive(true);
				GameTools.DoAction(()=>{
					changeHelperEffect11.gameObject.SetActive(false);
				}, 3);
				break;
			}

			// Refreshes labels and badges once the effect has started, then clears the flag so
			// that further calls do nothing until isChangeHelper is set again.
			UpdateUserData();
			isChangeHelper = false;
		}
	}

	float _deltaY = 0;							//點擊畫面開始座標和dialog開始座標的差距

	/// <summary>
	/// Raw screen y where the drag began; DialogDragEnd measures the 30 pixel threshold from it.
	/// </summary>
	float dragStartY;

	/// <summary>
	/// The latest open or close tween of the dialog. A drag that follows the finger completes and
	/// destroys it, so the finger takes over.
	/// </summary>
	private GoTween dialogMovementTween;

	/// <summary>
	/// 拖拽物体开始
	/// </summary>
	public void DialogDragStart(float ratio)
	{
		// DialogDrag and DialogDragEnd repeat the first three guards; the loading-Live2D guard
		// applies only here.
		if(!AnnouncementDialog.GetInstance().isClosable)
		{
			return;
		}

		if(MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
        {
            return;
        }

		if(DialogManager.GetInstance() != null && DialogManager.GetInstance().isShowing)
		{
			return;
		}

		Live2DManager lv = Live2DManager.GetInstance();

		if(lv != null && lv.isShowing && lv.isLoading)
		{
			return;
		}

		// Clears the smoothed velocity so the new gesture starts from its own first movement.
		delta = Vector2.zero;
		AnnouncementDialog.GetInstance().gameObject.SetActive(true);
		AnnouncementDialog.GetInstance().Reposition(true);
		AnnouncementDialog.GetInstance().scrollViewSetterPanel.alpha = 1.0f;
		// Makes the announcement dialog static a quarter second later.
		GameTools.DoAction(()=>{AnnouncementDialog.GetInstance().SetStatic(true);}, 0.25f);

		_dragCount = 0;
		if(_dialogWidget == null)
		{
			_dialogWidget = dialog.transform.GetChild(0).GetComponent<UIWidget>();
		}
		_dialogHeight = _dialogWidget.height;

		Vector3 origPos = UICamera.currentTouch.pos;
		dragStartY = origPos.y;

		// Following the finger: _deltaY places the dialog dialogBackground.height - height / 2 +
		// 60 units below the touch. If a deactivation coroutine exists, it and any pending
		// DialogDeactivate invoke are cancelled so the dialog is not hidden mid-drag.
		if(_isFollowTouch)
		{
			_deltaY = (dialogBackground.height - (float)_dialogHeight/2.0f) + 60;
			_isFoulDrag = false;
			topBlock.SetActive(true);
			dialog.SetActive(true);
			isDragAnnoun = true;
			if(coDisableDialog != null)
			{
				CancelInvoke("DialogDeactivate");
				StopCoroutine(coDisableDialog);
				coDisableDialog = null;
			}

			AnnouncementDialog.GetInstance().Reposition(true);

			if(dialogMovementTween != null) 
			{
				dialogMovementTween.complete();
				dialogMovementTween.destroy();
			}
			DialogDrag(ratio);
		}
		else
		{
			// Not following: the touch is converted to UI units (e.g. 1920 px on a 960-unit root
			// is divided by 2), and the current offset to the dialog is kept so the dialog does
			// not jump.
			origPos.y /= (float)Screen.height/(float)MenuSceneSingleton<MenuController>.GetInstance().uiroot.activeHeight;
			//原點到底部圖片上端距離
			_deltaY = origPos.y - dialog.transform.localPosition.y;

			topBlock.SetActive(true);
            dialog.SetActive(true);
			DialogDrag(ratio);
			AnnouncementDialog.GetInstance().Reposition(true);	
		}
	}

	/// <summary>
	/// Smoothed touch velocity shared by DialogDrag and DialogDragEnd; a y of 0 means no sample has
	/// been taken yet.
	/// </summary>
	Vector2 delta = Vector2.zero;
	/// <summary>
	/// Weight kept from the previous velocity: each sample mixes 75% old with 25% new, e.g. old 20
	/// and new 8 give 17.
	/// </summary>
	float progressiveRate = 0.75f;

	/// <summary>
	/// 拖拽物体
	/// </summary>
	public void DialogDrag(float ratio)
	{
		if(!AnnouncementDialog.GetInstance().isClosable)
		{
			return;
		}

		if(MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
	    {
	        return;
	    }

		if(DialogManager.GetInstance() != null && DialogManager.GetInstance().isShowing)
		{
			return;
		}
		
		// The first two drag events are ignored, so the dialog moves only from the third event on,
		// and a foul drag never moves it.
		_dragCount ++;

		if(_dragCount < 3 || _isFoulDrag)
		{
			return;
		}
		Vector2 v = Vector2.zero;
		Vector3 origPos = UICamera.currentTouch.pos;
		v = UICamera.currentTouch.delta;

		if(delta.y == 0)
		{
			delta = v;
		}
		else
		{
			delta.y = delta.y * progressiveRate + v.y * (1.0f - progressiveRate);
		}

		origPos.y /= (float)Screen.height/(float)MenuSceneSingleton<MenuController>.GetInstance().uiroot.activeHeight;

		// With ratio 1, this reduces to endPosY = touch y - _deltaY in UI units.
		float targetPosY = _targetTopPosY - (origPos.y - _deltaY);
		targetPosY *= ratio;

		float endPosY = _targetTopPosY - targetPosY;
		//不得超過上方狀態列
		if(MenuSceneSingleton<MenuController>.GetInstance().isStatusBarShow)
		{
			// Upper clamp: the dialog stays at or below half the root's height, minus the status
			// bar when it is shown.
			if(endPosY > MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualHeight/2.0f - GameTools.GetStatusBarHeight())
			{
				endPosY = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualHeight/2.0f - GameTools.GetStatusBarHeight();
			}
		}
		else
		{
			if(endPosY > MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualHeight/2.0f)
			{
				endPosY = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualHeight/2.0f;
			}
		}

        // Lower clamp: the same alignment point as _targetBottomPosY, so the dialog cannot go
        // below the bottom menu.
        float p1 = dialog.transform.InverseTransformPoint(dialog.transform.GetChild(0).position).y;
        float p2 = dialog.transform.InverseTransformPoint(bottomMenuController.transform.GetChild(0).position).y;
        float targetPosY2 = dialog.transform.localPosition.y - (p1 - p2);
		if(endPosY < targetPosY2) {
			endPosY = targetPosY2;
		}
		dialog.transform.localPosition = new Vector3(0, endPosY, 0);

        // Announcement alpha goes from 0 at 20 units above the bottom position to 1 at 50 units
        // above it.
        float alpha = Mathf.Clamp01(Mathf.InverseLerp(_targetBottomPosY+20f, _targetBottomPosY+50f, endPosY));
        AnnouncementDialog.GetInstance().alpha = alpha;

        // Maps the position to the bottom menu: about 1.27 at the bottom (1 / 0.6 - 0.4), -0.4 at
        // the top, and about 0.43 halfway.
        float ratio1 = (1.0f - ((endPosY - _targetBottomPosY) / (_targetTopPosY - _targetBottomPosY))) /0.6f - 0.4f;
        bottomMenuController.SetPosition(ratio1);

		// Stops any Go tween on the dialog's transform so that leftover tweens do not fight the
		// finger.
		Go.killAllTweensWithTarget(dialog.transform);
		
		if(!dialog.activeSelf)
        {
            dialog.SetActive(true);
        }
	}

	/// <summary>
	/// True only while the last open or close tween is running.
	/// </summary>
	public bool isAnnouncementDialogMoving { get
	{
		return (dialogMovementTween != null && dialogMovementTween.state == GoTweenState.Running);
	}}

    /// <summary>
    /// 拖拽物体结束
    /// </summary>
    public void DialogDragEnd()
    {
		if(!AnnouncementDialog.GetInstance().isClosable)
		{
			return;
		}

		if(MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
		{
			return;
		}

		if(DialogManager.GetInstance() != null && DialogManager.GetInstance().isShowing)
		{
			return;
		}

		//沒有發生拖曳;
		if(_dragCount < 3 || _isFoulDrag)
		{
            // Counted as no drag: snaps the dialog to the bottom position, hides it, and restores
            // the bottom menu to position 1 with its panel at full alpha.
            dialog.transform.localPosition = new Vector3(0, _targetBottomPosY, 0);

			AnnouncementDialog.GetInstance().isShowing = false;
			AnnouncementDialog.GetInstance().Reset(false);
			AnnouncementDialog.GetInstance().alpha = 0.0f;
			dialog.gameObject.SetActive(false);
            bottomMenuController.SetPosition(1);

			UIPanel panel = bottomMenuController.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.alpha = 1.0f;
			}

			Go.killAllTweensWithTarget(dialog.transform);
		}
		else
		{
			Vector2 v = Vector2.zero;
			Vector3 origPos = UICamera.currentTouch.pos;
			v = UICamera.currentTouch.delta;
			bool _debounce = false;

			// Moves of 30 screen pixels or less from the start are debounced and end in
			// DialogReset.
			if(Mathf.Abs((origPos.y - dragStartY)).CompareTo(30f) > 0)
			{
				if(delta.y == 0)
				{
					delta = v;
				}
				else
				{
					delta.y = delta.y * progressiveRate + v.y * (1.0f - progressiveRate);
				}
				origPos.y /= (float)Screen.height/(float)MenuSceneSingleton<MenuController>.GetInstance().uiroot.activeHeight;
			} else
			{
				_debounce = true;
			}

			// Opens only for an upward flick (positive smoothed y velocity) with the touch above
			// -300; anything else resets the dialog.
			if(_debounce == false && delta.y > 0 && origPos.y > -300)
			{
				// Duration scales with distance at 1800 units per second, measured to 550 minus
				// the status bar height, e.g. from -600 with no status bar: 1150 / 1800 ≈ 0.64 s.
				float _ei1 = 500;
				_ei1 += 50 - GameTools.GetStatusBarHeight();

				Vector3 tPos = new Vector3(0, _targetTopPosY, 0);
	            float moveDis = _ei1 - dialog.transform.localPosition.y;
	            float dt = Mathf.Abs(moveDis / 1800.0f);

				if(!dialog.activeSelf)
	            {
	                dialog.SetActive(true);
	            }
				AnnouncementDialog.GetInstance().isShowing = true;
				AnnouncementDialog.GetInstance().Reset(false);
				AnnouncementDialog.GetInstance().alpha = 1.0f;
				// Opening requests the daily guidance data and marks the Live2D data state as
				// Calling.
				APICallHelper.GuidanceDailyUpdate(Live2DManager.GetInstance()._DV_Success, Live2DManager.GetInstance()._DV_Fail);

				Live2DManager.GetInstance().dvStatus = L2DDVStatus.Calling;

				Hashtable ht = MHTween.TableSet5(tPos, dt, true, GoEaseType.CubicOut);
				// Each tween step repositions the bottom menu. On completion, if the dialog is
				// still active, its items are hidden, banners are downloaded and the reset is
				// finished.
				dialogMovementTween = MHTween.Do(dialog, TweenAction.MoveTo, ht, new SimpleCallback(()=>{
	                float ratio = (1.0f - ((dialog.transform.localPosition.y - _targetBottomPosY) / (_targetTopPosY - _targetBottomPosY))) /0.6f - 0.4f;
	                bottomMenuController.SetPosition(ratio);
				}), new SimpleCallback(()=>{
					if(AnnouncementDialog.GetInstance().gameObject.activeInHierarchy)
					{
						AnnouncementDialog.GetInstance().HideAllItemContent();
						AnnouncementDialog.GetInstance().DownloadBanners();
						AnnouncementDialog.GetInstance().FinishReset();
					}
                }));
			}
			//第1種：復位；第2種：上滑動
	        else
	        {
                DialogReset();
	        }
		}

		// Every path that gets past the guards resets these for the next gesture.
		_dragCount = 0;
        isDragAnnoun = false;
    }

	/// <summary>
	/// 執行顯示dialog
	/// </summary>
	public void InvokeShowDialog(float delay = 1.0f)
	{
		// Invoke finds ShowDialog by its name, so this string must match the method name.
		Invoke("ShowDialog", delay);
	}

	/// <summary>
	/// ContextMenu lets ShowDialog be run from the component's menu in the Unity editor.
	/// </summary>
	[ContextMenu("ShowDialog()")]
	/// <summary>
	/// 顯示dialog
	/// </summary>
	public void ShowDialog()
	{
		if(MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
		{
			// 當處於引導模式的時候不顯示
			return;
		}

		StartCoroutine(ShowDialogCoroutine());
	}

	IEnumerator ShowDialogCoroutine()
	{
		if(MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().isTutorial)
		{
			// 當處於引導模式的時候不顯示
			yield break;
		}

		// A daily first login with diamond draws marks the dialog as showing before setup
		// finishes.
		if(YPData.userData.isDailyFirstLogin && YPData.userData.totalDiamondDrawCard > 0)
		{
			AnnouncementDialog.GetInstance().isShowing = true;
		}

		// Waits for the dialog to finish setup, then updates anchors and parks the dialog at the
		// start position.
		while(!dialog.GetComponent<AnnouncementDialog>().IsFinishSetup())
        {
            yield return 0;
        }

        dialog.BroadcastMessage("UpdateAnchors", SendMessageOptions.DontRequireReceiver);
		dialog.transform.localPosition = new Vector3(0, _initPosY, 0);

        yield return 0;

		dialog.gameObject.SetActive(true);
		AnnouncementDialog.GetInstance().gameObject.SetActive(true);
		AnnouncementDialog.GetInstance().Reposition(true);
        yield return 0;

        // Toggles the current item off and on and then resets, leaving two frames between steps so
        // each change is applied before the next.
        AnnouncementDialog.GetInstance().SetCurrentItemActive(false);
        yield return 0;
        yield return 0;
        AnnouncementDialog.GetInstance().SetCurrentItemActive(true);
        yield return 0;
        yield return 0;
		AnnouncementDialog.GetInstance().HideAllItemContent();
		yield return 0;
		yield return 0;
		AnnouncementDialog.GetInstance().Reset(false);
		yield return 0;
		yield return 0;
		topBlock.SetActive(true);
		dialog.transform.localPosition = new Vector3(0, _initPosY, 0);
		AnnouncementDialog.GetInstance().alpha = 1.0f;
		yield return 0;

        // Opens automatically only on the daily first login or when callAnnouncement is set, and
        // only if totalDiamondDrawCard is positive; otherwise the dialog is reset without
        // animation. The guider button is disabled during a first-login opening.
        if((YPData.userData.isDailyFirstLogin || callAnnouncement) && YPData.userData.totalDiamondDrawCard > 0)
		{
			//关闭引导专用按钮
			MenuSceneSingleton<MenuController>.GetInstance().guiderButton.isEnable = !YPData.userData.isDailyFirstLogin;

			AnnouncementDialog.GetInstance().SetStatic(true);

			Vector3 pos =  new Vector3(0,_targetTopPosY,0);
            float time = 1.0f;

            Hashtable ht = MHTween.TableSet5(pos, time, true, GoEaseType.CubicOut);
            dialogMovementTween = MHTween.Do(dialog, TweenAction.MoveTo, ht, new SimpleCallback(()=>{
                float ratio = (1.0f - ((dialog.transform.localPosition.y - _targetBottomPosY) / (_targetTopPosY - _targetBottomPosY))) /0.6f - 0.4f;
                bottomMenuController.SetPosition(ratio);
            }), new SimpleCallback(()=>{
				AnnouncementDialog.GetInstance().DownloadBanners();
				AnnouncementDialog.GetInstance().FinishReset();
            }));
			AnnouncementDialog.GetInstance().isShowing = true;
			AnnouncementDialog.GetInstance().Reset(false);
			// isfirstLogin is true only for a first-login opening not triggered by
			// callAnnouncement. Both triggers are then cleared, so the dialog does not open
			// automatically again.
			Live2DManager.GetInstance().isfirstLogin = YPData.userData.isDailyFirstLogin && !callAnnouncement;
			APICallHelper.GuidanceDailyUpdate(Live2DManager.GetInstance()._DV_Success, Live2DManager.GetInstance()._DV_Fail);
			Live2DManager.GetInstance().dvStatus = L2DDVStatus.Calling;
            callAnnouncement = false;
            YPData.userData.isDailyFirstLogin = false;
		}
        else
        {
            DialogReset(false);
        }

        // Re-applies anchors and the start position over the next two frames.
        dialog.BroadcastMessage("UpdateAnchors", SendMessageOptions.DontRequireReceiver);
		dialog.transform.localPosition = new Vector3(0, _initPosY, 0);
		yield return 0;
        dialog.BroadcastMessage("UpdateAnchors", SendMessageOptions.DontRequireReceiver);
		dialog.transform.localPosition = new Vector3(0, _initPosY, 0);
		yield return 0;
		dialog.transform.localPosition = new Vector3(0, _initPosY, 0);
    }

    /// <summary>
    /// Converts the current touch from screen space into this object's local space through the UI
    /// camera.
    /// </summary>
    public Vector3 GetTargetPosition()
	{
		Vector3 origPos = UICamera.currentTouch.pos;
		origPos = UICamera.currentCamera.ScreenToWorldPoint(origPos);
		origPos = gameObject.transform.InverseTransformPoint(origPos);

		return origPos;
	}

	/// <summary>
	/// 主角畫面dialog復位
	/// </summary>
	public void DialogReset(bool fromRelogin = false)
	{
		if(!AnnouncementDialog.GetInstance().isClosable)
		{
			return;
		}

		// Closes by tweening to _initPosY over 1 s with CubicIn and schedules DialogDeactivate for
		// when the tween ends. fromRelogin skips both and only hides topBlock.
		Vector3 tPos = new Vector3(0, _initPosY, 0);

		if(!fromRelogin)
		{
            float ratio = 1;

	        Hashtable ht = MHTween.TableSet5(tPos, ratio, true, GoEaseType.CubicIn);
	        dialogMovementTween = MHTween.Do(dialog, TweenAction.MoveTo, ht, new SimpleCallback(()=>{
	            float moveRatio = (1.0f - ((dialog.transform.localPosition.y - _targetBottomPosY) / (_targetTopPosY - _targetBottomPosY))) /0.6f - 0.4f;
	            bottomMenuController.SetPosition(moveRatio);

                float p1 = dialog.transform.InverseTransformPoint(dialog.transform.GetChild(0).position).y;
                float p2 = dialog.transform.InverseTransformPoint(bottomMenuController.transform.GetChild(0).position).y;
                float targetPosY = dialog.transform.localPosition.y - (p1 - p2);
				// Once the dialog has passed below the bottom-menu alignment point while
				// bottomDeco is inactive, it jumps straight to the start position.
				if(dialog.transform.localPosition.y < targetPosY && !bottomMenuController.bottomDeco.activeSelf)
                {
                    Vector3 tempPos = dialog.transform.localPosition;
                    tempPos.y = _initPosY;
                    dialog.transform.localPosition = tempPos;
                }
	        }));
            Invoke("DialogDeactivate", ratio);
        }

		topBlock.SetActive(false);
	}

    public void DialogDeactivate()
    {
        // Marks the dialog closed, returns it to page 0, and restarts the deactivation coroutine
        // after stopping any earlier run.
        AnnouncementDialog.GetInstance().isShowing = false;
        AnnouncementDialog.GetInstance().currentPage = 0;

        if(coDisableDialog != null)
        {
            StopCoroutine(coDisableDialog);
            coDisableDialog = null;
        }

        coDisableDialog = coDialogDeactivate();
        StartCoroutine(coDisableDialog);
    }

    IEnumerator coDialogDeactivate()
    {
		// Does nothing if a new drag has begun meanwhile. Otherwise it waits three frames and for
		// setup, pauses a running tween, and hides the dialog with the bottom menu at position 1.
		if(!isDragAnnoun)
		{
			yield return 0;
			yield return 0;
			yield return 0;

			while(!dialog.GetComponent<AnnouncementDialog>().IsFinishSetup())
			{
				yield return 0;
			}

			if(dialogMovementTween != null && dialogMovementTween.state == GoTweenState.Running)
			{
				dialogMovementTween.pause();
			}

			AnnouncementDialog.GetInstance().SetStatic(true);

			AnnouncementDialog.GetInstance().alpha = 0.0f;
			dialog.SetActive(false);
			bottomMenuController.SetPosition(1);
		}
    }

    /// <summary>
	/// 顯示Mini對話框
	/// </summary>
	/// <param name="isHover">If set to <c>true</c> is hover.</param>
	public void ShowMiniDialog(bool isHover)
	{
		// DragMiniDialog reads this flag to tell whether the exp bar is still being dragged.
		_isDragExp = isHover;

		if(isHover)
		{
			// isLeft may itself call ShowMiniDialog(false) when the touch is not dragging the exp
			// button; that call does not reach isLeft again, so the recursion ends there.
			_isLeft = isLeft();
		}
		if (_isDragExp)
		{
			miniDialog.gameObject.SetActive(true);
			miniDialog.transform.localPosition = Vector3.zero;
			_MoveMiniDialog(_isLeft, InOrOut.In);
		}
		else
		{
			_MoveMiniDialog(_isLeft, InOrOut.Out);
		}
		
		//更新內容

		//等級
			miniDialogText.text = "Lv. " + YPData.userData.lv + "\nExp: " + PublicString.ToCommaString(YPData.userData.exp) + 
			"\n 升級所需Exp: " + PublicString.ToCommaString(YPData.userData.nextLvExp - YPData.userData.exp) + 
			"\n" + LM.Text("LABEL_MAGICSTONES", TranslationTable.MCSV) + ": " + PublicString.ToCommaString(YPData.userData.stone) + 
			"\n" + LM.Text("LABEL_COIN", TranslationTable.MCSV) + ": " + PublicString.ToCommaString(YPData.userData.gold);
	}

	/// <summary>
	/// Called while the exp bar is dragged: the dialog slides out when hovering ends, and slides in
	/// again only when the finger crosses the centre line.
	/// </summary>
	public void DragMiniDialog()
	{
		if(!_isDragExp)
		{
			_MoveMiniDialog(isLeft(), InOrOut.Out);
		}
		else
		{
			if(_isLeft != isLeft())
			{
				_isLeft = isLeft();
				_MoveMiniDialog(_isLeft, InOrOut.In);
			}
		}
	}
	
	/// <summary>
	/// Reports which side of the screen centre the finger is on, using camera-local x. A touch that
	/// is not dragging expBtnArr[0] closes the mini dialog and reports right.
	/// </summary>
	public bool isLeft()
	{
		UICamera.MouseOrTouch touch = null;
		touch = UICamera.currentTouch;
		
		if (touch == null || touch.dragged == null || touch.dragged != expBtnArr[0].gameObject)
		{
			ShowMiniDialog(false);
			return false;
		}
		
		Vector3 pointInWorld = UICamera.currentCamera.ScreenToWorldPoint(touch.pos);
		pointInWorld = UICamera.currentCamera.transform.InverseTransformPoint(pointInWorld);
		
		if (pointInWorld.x > 0)
		{
			//right
			return false;
		}
		else
		{
			//left
			return true;
		}
	}

	/// <summary>
	/// Side last used to place the mini dialog.
	/// </summary>
	bool _isLeft;

	/// <summary>
	/// 移動Mini對話框
	/// </summary>
	/// <param name="isL"></param>
	/// <param name="inOrOut"></param>
	private void _MoveMiniDialog(bool isL, InOrOut inOrOut)
	{
		// Stops running tweens and removes any MHTweenObject on the dialog before a new slide
		// starts.
		Go.killAllTweensWithTarget(miniDialog.transform);
		Vector3 endPosi = Vector3.zero;

		MHTweenObject tt = miniDialog.GetComponent<MHTweenObject>();
		if(tt != null)
			Destroy(tt);

		// The vertical position depends on the layout: 300 for the W2H3 resolution set and 244
		// otherwise, less the status bar height.
		float Ysizei = (300 - GameTools.GetStatusBarHeight());
		if((int)YPData.resolutionSet == (int)Resolution.W2H3)
		{
			Ysizei = (300 - GameTools.GetStatusBarHeight());
		}
		else
		{
			Ysizei = (244 - GameTools.GetStatusBarHeight());
		}
		// ft puts the dialog flush with a screen edge and dd pushes it 500 units further out; a
		// finger on the left uses the right edge. E.g. manualWidth 640 and width 200 give ft =
		// 220, so the dialog slides in from 720 to 220.
		float ft = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth / 2f - miniDialog.width / 2f;
		float dd = 500;

		if (isL)
		{
			if (inOrOut == InOrOut.In)
			{
				miniDialog.transform.localPosition = new Vector3(ft + dd, Ysizei, 0);
				endPosi = new Vector3(ft, Ysizei, 0);
			}
			else
			{
				endPosi = new Vector3(ft + dd, Ysizei, 0);
			}
		}
		else
		{
			if (inOrOut == InOrOut.In)
			{
				miniDialog.transform.localPosition = new Vector3(-(ft + dd), Ysizei, 0);
				endPosi = new Vector3(-ft, Ysizei, 0);
			}
			else
			{
				endPosi = new Vector3(-(ft + dd), Ysizei, 0);
			}
		}

		Hashtable ht = MHTween.TableSet5(endPosi, AnimationTime.MenuTransitionMoveIn, true, GoEaseType.CubicOut);
		// Sliding in activates the dialog first; sliding out hides it when the tween completes.
		if (inOrOut == InOrOut.In)
		{
			miniDialog.gameObject.SetActive(true);
			MHTween.Do(miniDialog.gameObject, TweenAction.MoveTo, ht);
		}
		else
		{
			MHTween.Do(miniDialog.gameObject, TweenAction.MoveTo, ht, null, GameTools.CreateCallback(()=>{miniDialog.gameObject.SetActive(false);}));
		}
	}
}
