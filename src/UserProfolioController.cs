/*
 * Drives a player profile screen that shows server-side account statistics, usage rankings and the
 * most-used friend. Start hides the panel, wires the bind, rename and status buttons, localizes
 * every header and widens the holder widgets to fit the menu container. GetUserProfolioDataAPI
 * stores the fetched data, hides sections with no data and sizes the scroll bound.
 * ShowUserProfolio then opens the scroll view and copies that data into labels and pooled card
 * buttons. CloseUserProfolio returns the pooled buttons and drops the data, so SetData and
 * UpdateUsernameAndStatus work only between a completed fetch and the next close.
 */
using static ReturnJSONData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UserProfolioController : MenuSceneSingleton<UserProfolioController>
{
	public UIPanel mainPanel;

	public UIPanel profolioPanel;

	public MHScrollViewSetter scrollViewSetter;

	public GameObject goScrollViewHolder;

	public UIWidget bound;

	public MHLabel fbStatusLabel;

	public MHLabel idLabel;

	public MHLabel nameLabel;

	public MHLabel statusLabel;

	public MHLabel lvLavel;

	public MHLabel expLabel;

	public MHLabel upLvLabel;

	public MHLabel loginLabel;

	public MHLabel loginChainLabel;

	public MHLabel staminaUsedLabel;

	public MHLabel luckDrawLabel;

	public MHLabel magicStoneLabel;

	public MHLabel wonLabel;

	public MHLabel coinLabel;

	public MHLabel fdPointLabel;

	public MHLabel mainStageLabel1;

	public MHLabel mainStageLabel2;

	public MHLabel attackLabel;

	public MHLabel comboLabel;

	public MHLabel chainLabel;

	public MHLabel lvMaxLabel;

	public MHLabel star6Label;

	public MHLabel collectLabel;

	public MHLabel fdUsedTimeLabel;

	public MHLabel fdNameLabel;

	public MHLabel fdLvLabel;

	public MHLabel fdStatusLabel;

	public MHLabel fdOnlineLabel;

	public int[] topUsedCardIdArr;

	public int[] topUsedLeaderArr;

	public int[] topUsedHelperArr;

	public int[] topUsedCardIdTArr;

	public int[] topUsedLeaderTArr;

	public int[] topUsedHelperTArr;

	public GameObject[] monsterIconHolderArr;

	public GameObject[] top5LeaderHolderArr;

	public GameObject[] top5HelperHolderArr;

	public MHLabel[] top5usedLabelArr;

	public MHLabel[] top5LeaderLabelArr;

	public MHLabel[] top5HelperLabelArr;

	public List<CardButton> cardBtnList;

	public List<CardButton> top5LeaderList;

	public List<CardButton> top5FdList;

	public CardButton frdCardButton;

	public GameObject[] holderArr;

	public UIWidget[] holderWidgetArr;

	public GameObject fdBtnHolder;

	public SimpleButton bindFBBtn;

	public SimpleButton changeNameBtn;

	public SimpleButton changeStatusBtn;

	public HelperOptionButton frdBtn;

	public FriendData topFriendData;

	public UILabel headerAccInfo;

	public UILabel headerFBStatus;

	public UILabel headerMyName;

	public UILabel headerMyID;

	public UILabel headerMyStatus;

	public UILabel headerAccRecord;

	public UILabel headerMyLv;

	public UILabel headerCurrExp;

	public UILabel headerNextExp;

	public UILabel headerUsedStamina;

	public UILabel headerLoginDay;

	public UILabel headerLoginRow;

	public UILabel headerStoneDraw;

	public UILabel headerBattleWin;

	public UILabel headerHighDamage;

	public UILabel headerHighCombo;

	public UILabel headerHighChain;

	public UILabel headerMainProcess;

	public UILabel headerMyOwn;

	public UILabel headerStone;

	public UILabel headerCoin;

	public UILabel headerFdPoint;

	public UILabel headerCollectPercent;

	public UILabel headerCardLvMax;

	public UILabel headerCardRank6;

	public UILabel headerCardUsage;

	public UILabel headerMostHero;

	public UILabel headerMostLeader;

	public UILabel headerMostFriendLeader;

	public UILabel headerMostFriend;

	public UILabel titleFriendInfo;

	public UILabel headerFriendCount;

	public UILabel headerFbFriendCount;

	public UILabel friendCount;

	public UILabel fbFriendCount;

	public UILabel headercombo10;

	public UILabel headercombo20;

	public UILabel headercombo30;

	public UILabel headerDiamond3;

	public UILabel headerAttackRate;

	public UILabel headerDamageRate;

	public UILabel combo10;

	public UILabel combo20;

	public UILabel combo30;

	public UILabel diamond3;

	public UILabel attackRate;

	public UILabel damageRate;

	/// <summary>
	/// Set only by the GetUserProfolioDataAPI callback and nulled by ClearPortfolioData. SetData
	/// and UpdateUsernameAndStatus read it with no null check, so they need a fetch first.
	/// </summary>
	private UserPortfolioData userPortfolioData;

	private string _fbUid = string.Empty;

	/// <summary>
	/// Email read from YPData's binding after a successful Facebook bind, then passed to
	/// SetFBEmail.
	/// </summary>
	private string _fbEmail = string.Empty;

	private void Awake()
	{
		// Claims the static slot only when it is empty, so a second instance does not replace the
		// first registered one.
		if (MenuSceneSingleton<UserProfolioController>._instance == null)
		{
			MenuSceneSingleton<UserProfolioController>._instance = this;
		}
	}

	private void OnDestroy()
	{
		// Empties the static slot Awake filled, whichever instance is being destroyed.
		MenuSceneSingleton<UserProfolioController>._instance = null;
	}

	private void Start()
	{
		// The panel stays hidden until SetScrollView activates it.
		mainPanel.gameObject.SetActive(false);
		InitButton();
		// Each header reference is optional: an unassigned label fails Unity's object truth test
		// and is skipped.
		if (this.headerAccInfo)
		{
			this.headerAccInfo.text = LM.Text("LABEL_ACC_INFO", TranslationTable.MCSV);
		}
		if (this.headerFBStatus)
		{
			this.headerFBStatus.text = LM.Text("LABEL_ACC_FBSTATUS", TranslationTable.MCSV);
		}
		if (this.headerMyName)
		{
			this.headerMyName.text = LM.Text("LABEL_ACC_MYNAME", TranslationTable.MCSV);
		}
		if (this.headerMyID)
		{
			this.headerMyID.text = LM.Text("LABEL_ACC_MYID", TranslationTable.MCSV);
		}
		if (this.headerMyStatus)
		{
			this.headerMyStatus.text = LM.Text("LABEL_ACC_MYSTATUS", TranslationTable.MCSV);
		}
		if (this.headerAccRecord)
		{
			this.headerAccRecord.text = LM.Text("LABEL_ACC_MYRECORD", TranslationTable.MCSV);
		}
		if (this.headerCurrExp)
		{
			this.headerCurrExp.text = LM.Text("LABEL_ACC_CUREXP", TranslationTable.MCSV);
		}
		if (this.headerNextExp)
		{
			this.headerNextExp.text = LM.Text("LABEL_ACC_NEXTEXP", TranslationTable.MCSV);
		}
		if (this.headerUsedStamina)
		{
			this.headerUsedStamina.text = LM.Text("LABEL_ACC_USEDSTAM", TranslationTable.MCSV);
		}
		if (this.headerLoginDay)
		{
			this.headerLoginDay.text = LM.Text("LABEL_ACC_LOGINDAY", TranslationTable.MCSV);
		}
		if (this.headerLoginRow)
		{
			this.headerLoginRow.text = LM.Text("LABEL_ACC_LOGINROW", TranslationTable.MCSV);
		}
		if (this.headerStoneDraw)
		{
			this.headerStoneDraw.text = LM.Text("LABEL_ACC_STONEDRAW", TranslationTable.MCSV);
		}
		if (this.headerStone)
		{
			this.headerStone.text = LM.Text("LABEL_ACC_MAGICSTONE", TranslationTable.MCSV);
		}
		if (this.headerCoin)
		{
			this.headerCoin.text = LM.Text("LABEL_ACC_COIN", TranslationTable.MCSV);
		}
		if (this.headerFdPoint)
		{
			this.headerFdPoint.text = LM.Text("LABEL_ACC_FRIENDPOINT", TranslationTable.MCSV);
		}
		if (this.headerCollectPercent)
		{
			this.headerCollectPercent.text = LM.Text("LABEL_ACC_COLLECTIONPERCENT", TranslationTable.MCSV);
		}
		if (this.headerCardLvMax)
		{
			this.headerCardLvMax.text = LM.Text("LABEL_ACC_CARDLVMAX", TranslationTable.MCSV);
		}
		if (this.headerCardRank6)
		{
			this.headerCardRank6.text = LM.Text("LABEL_ACC_CARDRANKSIX", TranslationTable.MCSV);
		}
		if (this.headerCardUsage)
		{
			this.headerCardUsage.text = LM.Text("LABEL_ACC_CARDUSAGE", TranslationTable.MCSV);
		}
		if (this.headerMostHero)
		{
			this.headerMostHero.text = LM.Text("LABEL_ACC_MOSTHERO", TranslationTable.MCSV);
		}
		if (this.headerMostLeader)
		{
			this.headerMostLeader.text = LM.Text("LABEL_ACC_MOSTLEADER", TranslationTable.MCSV);
		}
		if (this.headerMostFriendLeader)
		{
			this.headerMostFriendLeader.text = LM.Text("LABEL_ACC_MOSTFRIENDLEADER", TranslationTable.MCSV);
		}
		if (this.headerBattleWin)
		{
			this.headerBattleWin.text = LM.Text("LABEL_ACC_BATTLEWIN", TranslationTable.MCSV);
		}
		if (this.headerMostFriendLeader)
		{
			this.headerMostFriendLeader.text = LM.Text("LABEL_ACC_MOSTFRIENDLEADER", TranslationTable.MCSV);
		}
		if (this.headerHighDamage)
		{
			this.headerHighDamage.text = LM.Text("LABEL_ACC_HIGHESTDAMAGE", TranslationTable.MCSV);
		}
		if (this.headerHighCombo)
		{
			this.headerHighCombo.text = LM.Text("LABEL_ACC_HIGHESTCOMBO", TranslationTable.MCSV);
		}
		if (this.headerHighChain)
		{
			this.headerHighChain.text = LM.Text("LABEL_ACC_HIGHESTCHAIN", TranslationTable.MCSV);
		}
		if (this.headerMainProcess)
		{
			this.headerMainProcess.text = LM.Text("LABEL_ACC_MAINSTAGEPROCESS", TranslationTable.MCSV);
		}
		if (this.headerMyOwn)
		{
			this.headerMyOwn.text = LM.Text("LABEL_ACC_MYOWN", TranslationTable.MCSV);
		}
		if (this.headerMostFriend)
		{
			this.headerMostFriend.text = LM.Text("LABEL_ACC_USEDFRIEND", TranslationTable.MCSV);
		}
		if (this.headercombo10)
		{
			// This overload passes an English and a Chinese text inline besides the key, with the
			// table as the last argument.
			this.headercombo10.text = LM.Text("LABEL_ACC_COMBO10", "10 Combo", "10 Combo", null, TranslationTable.MCSV);
		}
		if (this.headercombo20)
		{
			this.headercombo20.text = LM.Text("LABEL_ACC_COMBO20", "20 Combo", "20 Combo", null, TranslationTable.MCSV);
		}
		if (this.headercombo30)
		{
			this.headercombo30.text = LM.Text("LABEL_ACC_COMBO30", "30 Combo", "30 Combo", null, TranslationTable.MCSV);
		}
		if (this.headerDiamond3)
		{
			this.headerDiamond3.text = LM.Text("LABEL_ACC_FEVER", "Fever", "Fever次數", null, TranslationTable.MCSV);
		}
		if (this.headerAttackRate)
		{
			this.headerAttackRate.text = LM.Text("LABEL_ACC_DAMAGERATE", "Damage Rate", "最高攻擊倍率", null, TranslationTable.MCSV);
		}
		if (this.headerDamageRate)
		{
			this.headerDamageRate.text = LM.Text("LABEL_ACC_ATTACKRATE", "Attack Rate", "最高傷害倍率", null, TranslationTable.MCSV);
		}
		if (this.headerFriendCount)
		{
			this.headerFriendCount.text = LM.Text("LABEL_ACC_FRIENDCOUNT", "Friend Count", "好友數量", null, TranslationTable.MCSV);
		}
		if (this.headerFbFriendCount)
		{
			this.headerFbFriendCount.text = LM.Text("LABEL_ACC_FBFRIENDCOUNT", "Facebook Friend", "Facebook 好友", null, TranslationTable.MCSV);
		}
		if (this.titleFriendInfo)
		{
			this.titleFriendInfo.text = LM.Text("LABEL_FRIENDINFO", "Friends Info", "好友資訊", null, TranslationTable.MCSV);
		}
		// Measures how far the container is wider than 640, in units of 128, and adds 125 width
		// per unit. Width 768 gives 1.0 and +125, width 896 gives +250, and width 700 gives
		// 0.46875 × 125 = 58.59, truncated to +58. Width 640 leaves the widgets unchanged.
		float num = ((float)MenuSceneSingleton<MenuController>.GetInstance().container.width - 640f) / 128f;
		float num2 = 125f * num;
		// The widths grow by addition, so this runs once per Start. Null slots in the array are
		// skipped.
		for (int i = 0; i < this.holderWidgetArr.Length; i++)
		{
			if (this.holderWidgetArr[i] != null)
			{
				this.holderWidgetArr[i].width += (int)num2;
			}
		}
	}

	public void InitButton()
	{
		// The callback runs after SettingMenuController finishes the bind. SetData needs
		// userPortfolioData to be loaded first.
		SimpleCallback onClickCB = GameTools.CreateCallback(delegate
		{
			MenuSceneSingleton<SettingMenuController>.GetInstance().FacebookBind(new SimpleCallback(delegate
			{
				// SetData re-applies the cached loginType, which can still be non-Facebook. In
				// that case it shows the bind button and the not-bound text again, so the next
				// three lines must run after it to override both.
				this.SetData();
				this._fbEmail = YPData.userData.binding.email;
				this.bindFBBtn.gameObject.SetActive(false);
				this.SetFBEmail(YPData.userData.binding.name, this._fbEmail);
			}));
		});
		// The button shows the short rebind text, whatever the current binding state.
		this.bindFBBtn.Init(onClickCB, LM.Text("LABEL_FB_REBIND_SHORT", TranslationTable.MCSV), EventTriggerType.PointerClick);
		SimpleCallback onClickCB2 = GameTools.CreateCallback(delegate
		{
			MenuSceneSingleton<SkillDialogController>.GetInstance().ShowChangeName();
		});
		this.changeNameBtn.Init(onClickCB2, LM.Text("LABEL_CHANGE", TranslationTable.MCSV), EventTriggerType.PointerClick);
		SimpleCallback onClickCB3 = GameTools.CreateCallback(delegate
		{
			MenuSceneSingleton<SkillDialogController>.GetInstance().ShowChangeStatus();
		});
		this.changeStatusBtn.Init(onClickCB3, LM.Text("LABEL_CHANGE", TranslationTable.MCSV), EventTriggerType.PointerClick);
	}

	/// <summary>
	/// 2310 is the bound height with all four sections shown. Each missing top-5 list removes 352
	/// and a missing top friend removes 210. No helper list and no friend gives 2310 − 352 − 210 =
	/// 1748. With everything missing the height is 2310 − 1056 − 210 = 1044.
	/// </summary>
	public void GetUserProfolioDataAPI()
	{
		int num = 2310;
		APICallHelper.GetProfolioData(YPData.userData.uid, delegate(ReturnJSONData.UserPortfolioData rtnData)
		{
			// global:: selects the top-level wrapper type, not the ReturnJSONData nested type of
			// the same name that the callback receives.
			this.userPortfolioData = new global::UserPortfolioData(rtnData);
			// Only a null array hides the section. An empty array keeps the holder visible, and
			// SetData then hides all five slots inside it.
			if (this.userPortfolioData.top5UsedMonster == null)
			{
				this.holderArr[0].SetActive(false);
				num -= 352;
			}
			if (this.userPortfolioData.top5LeaderMonster == null)
			{
				this.holderArr[1].SetActive(false);
				num -= 352;
			}
			if (this.userPortfolioData.top5UsedHelperMonster == null)
			{
				this.holderArr[2].SetActive(false);
				num -= 352;
			}
			if (string.IsNullOrEmpty(this.userPortfolioData.topUsedFriendUid))
			{
				this.holderArr[3].SetActive(false);
				num -= 210;
			}
			// The bound height is set only after every section check, so it matches the holders
			// left visible.
			this.bound.height = num;
			// This runs inside the callback, so the view moves in only once the data is stored.
			MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
		});
	}

	/// <summary>
	/// Needs the fetch callback to have run, because SetData dereferences userPortfolioData.
	/// </summary>
	public void ShowUserProfolio()
	{
		SetScrollView();
		SetData();
	}

	/// <summary>
	/// Activates the cover and the panel, then positions the scroll bar and the clip region. The
	/// values are recomputed in absolute terms on each call, so repeated opens do not accumulate
	/// offsets.
	/// </summary>
	public void SetScrollView()
	{
		MenuSceneSingleton<MenuController>.GetInstance().gridViewCover.gameObject.SetActive(true);
		mainPanel.gameObject.SetActive(true);
		profolioPanel.alpha = 1f;
		scrollViewSetter.mhScrollBar.foreground.width = 6;
		scrollViewSetter.mhScrollBar.background.width = 6;
		scrollViewSetter.mhScrollBar.gameObject.SetActive(true);
		scrollViewSetter.SetHeight(1);
		AnimationHelper.FadeUIPanel(profolioPanel, 0f, 1f, 0.03f, 0f, EaseType.Default, null);
		// Despite its name, x holds the vertical coordinate. The −23 and +23 cancel, leaving
		// manualHeight/2 − topBoundHeight − remainHeight/2 + 31. For example 1136/2 − 100 − 200/2
		// + 31 = 399, which puts the bar at 394 after the −5 below.
		float x = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualHeight / 2f - MenuSceneSingleton<MenuController>.GetInstance().topBoundHeight - MenuSceneSingleton<MenuController>.GetInstance().remainHeight / 2f - 23f + 31f + 23f;
		// y holds the horizontal coordinate: half the root width less 15, so 640 gives 305. It is
		// passed as the first Vector3 component.
		float y = (float)MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth / 2f - 15f;
		scrollViewSetter.mhScrollBar.transform.localPosition = new Vector3(y, x - 5f, 0f);
		// The scroll view is raised by half the clip height, and the clip centre is lowered by
		// half, so the clip region spans from 0 down to −height. With height 800 the view sits at
		// 400 and the clip centre at −400.
		scrollViewSetter.transform.localPosition = new Vector3(0f, profolioPanel.baseClipRegion.w / 2f, 0f);
		profolioPanel.baseClipRegion = new Vector4(0f, 0f - (profolioPanel.baseClipRegion.w / 2f), profolioPanel.baseClipRegion.z, profolioPanel.baseClipRegion.w);
	}

	/// <summary>
	/// Copies the current name and status from YPData into the cached portfolio, so a later SetData
	/// shows them rather than the fetched values.
	/// </summary>
	public void UpdateUsernameAndStatus()
	{
		userPortfolioData.name = YPData.userData.displayName;
		userPortfolioData.statusMessage = YPData.userData.statusMessage;
		SetUsernameAndStatus(userPortfolioData.name, userPortfolioData.statusMessage);
	}

	private void SetUsernameAndStatus(string _name, string _status)
	{
		nameLabel.text = _name;
		// An empty or null status shows a gray localized prompt instead of blank text. A real
		// status is shown in white.
		if (string.IsNullOrEmpty(_status) || _status == string.Empty)
		{
			statusLabel.color = Color.gray;
			statusLabel.text = LM.Text("LABEL_ENTER_STATUS", TranslationTable.MCSV);
		}
		else
		{
			statusLabel.color = Color.white;
			statusLabel.text = _status;
		}
	}

	public void SetData()
	{
		// Only the exact string "facebook" counts as bound. Any other login type shows the bind
		// button and the not-bound text.
		if (userPortfolioData.loginType == "facebook")
		{
			bindFBBtn.gameObject.SetActive(false);
			SetFBEmail(userPortfolioData.fbName, userPortfolioData.fbEmail);
		}
		else
		{
			bindFBBtn.gameObject.SetActive(true);
			fbStatusLabel.text = LM.Text("LABEL_FB_NOT_BINDED", TranslationTable.MCSV);
		}
		idLabel.text = userPortfolioData.uid;
		SetUsernameAndStatus(userPortfolioData.name, userPortfolioData.statusMessage);
		lvLavel.text = userPortfolioData.level.ToString();
		expLabel.text = PublicString.ToCommaString(userPortfolioData.exp);
		upLvLabel.text = PublicString.ToCommaString(userPortfolioData.expToLvUp);
		loginLabel.text = PublicString.ToCommaString(userPortfolioData.totalLogin);
		loginChainLabel.text = PublicString.ToCommaString(userPortfolioData.loginChain);
		staminaUsedLabel.text = PublicString.ToCommaString(userPortfolioData.totalStamiaUsed);
		luckDrawLabel.text = PublicString.ToCommaString(userPortfolioData.totalDiamondCardDraw);
		wonLabel.text = PublicString.ToCommaString(userPortfolioData.wonCount);
		magicStoneLabel.text = PublicString.ToCommaString(userPortfolioData.stone);
		coinLabel.text = PublicString.ToCommaString(userPortfolioData.gold);
		fdPointLabel.text = PublicString.ToCommaString(userPortfolioData.friendPoint);
		attackLabel.text = PublicString.ToCommaString(userPortfolioData.highestDamage);
		comboLabel.text = userPortfolioData.highestCombo.ToString();
		chainLabel.text = userPortfolioData.highestChain.ToString();
		mainStageLabel1.text = userPortfolioData.lastFloorName;
		mainStageLabel1.color = Color.yellow;
		// This builds text such as "(<complete text>: 12 / 40)" from the completed and total floor
		// counts.
		mainStageLabel2.text = string.Concat("(", LM.Text("LABEL_STAGE_COMPLETE", TranslationTable.MCSV), ": ", userPortfolioData.completedFloorCount, " / ", userPortfolioData.totalFloorCount, ")");
		lvMaxLabel.text = PublicString.ToCommaString(userPortfolioData.maxLevelHeroCount);
		star6Label.text = PublicString.ToCommaString(userPortfolioData.starSixHeroCount);
		collectLabel.text = userPortfolioData.unlockCard + " / " + userPortfolioData.totalCard;
		friendCount.text = userPortfolioData.inGameFriendsCount.ToString();
		fbFriendCount.text = userPortfolioData.fbFriendsCount.ToString();
		combo10.text = userPortfolioData.combo10Count.ToString();
		combo20.text = userPortfolioData.combo20Count.ToString();
		combo30.text = userPortfolioData.combo30Count.ToString();
		diamond3.text = userPortfolioData.use3DiamondBricks.ToString();
		// The "0.00" format rounds to two decimals, so 3.456 shows as "3.46".
		attackRate.text = userPortfolioData.highestAttackRatio.ToString("0.00");
		damageRate.text = userPortfolioData.maxMonsterDmgRate.ToString("0.00");
		// Five slots are filled for each of three rankings. Each entry is a pair: index 0 is the
		// monster id looked up in MonsterDB, and index 1 is its use count. A list of length 3
		// fills slots 0–2 and hides slots 3–4, and a null list hides all five.
		for (int i = 0; i < 5; i++)
		{
			if (userPortfolioData.top5UsedMonster != null && i < userPortfolioData.top5UsedMonster.Length)
			{
				monsterIconHolderArr[i].SetActive(true);
				// A pooled object from pool 1 is placed under the slot holder. Adding it to
				// cardBtnList lets CloseUserProfolio return it with the same pool key.
				GameObject @object = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(1, monsterIconHolderArr[i]);
				CardButton component = @object.GetComponent<CardButton>();
				Card cardData = new Card(MonsterDB.GetMonsterDataDic(userPortfolioData.top5UsedMonster[i][0]));
				CardButtonData cbData = new CardButtonData(cardData);
				component.Init(cbData, null, true, false, true);
				cardBtnList.Add(component);
				// The count is followed by the localized times text.
				top5usedLabelArr[i].text = PublicString.ToCommaString(userPortfolioData.top5UsedMonster[i][1]) + " " + LM.Text("LABEL_TIMES", TranslationTable.MCSV);
			}
			else
			{
				monsterIconHolderArr[i].SetActive(false);
			}
			if (userPortfolioData.top5LeaderMonster != null && i < userPortfolioData.top5LeaderMonster.Length)
			{
				top5LeaderHolderArr[i].SetActive(true);
				GameObject object2 = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(1, top5LeaderHolderArr[i]);
				CardButton component2 = object2.GetComponent<CardButton>();
				Card cardData2 = new Card(MonsterDB.GetMonsterDataDic(userPortfolioData.top5LeaderMonster[i][0]));
				CardButtonData cbData2 = new CardButtonData(cardData2);
				component2.Init(cbData2, null, true, false, true);
				top5LeaderList.Add(component2);
				top5LeaderLabelArr[i].text = PublicString.ToCommaString(userPortfolioData.top5LeaderMonster[i][1]) + " " + LM.Text("LABEL_TIMES", TranslationTable.MCSV);
			}
			else
			{
				top5LeaderHolderArr[i].SetActive(false);
			}
			if (userPortfolioData.top5UsedHelperMonster != null && i < userPortfolioData.top5UsedHelperMonster.Length)
			{
				top5HelperHolderArr[i].SetActive(true);
				GameObject object3 = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(1, top5HelperHolderArr[i]);
				CardButton component3 = object3.GetComponent<CardButton>();
				Card cardData3 = new Card(MonsterDB.GetMonsterDataDic(userPortfolioData.top5UsedHelperMonster[i][0]));
				CardButtonData cbData3 = new CardButtonData(cardData3);
				component3.Init(cbData3, null, true, false, true);
				top5FdList.Add(component3);
				top5HelperLabelArr[i].text = PublicString.ToCommaString(userPortfolioData.top5UsedHelperMonster[i][1]) + " " + LM.Text("LABEL_TIMES", TranslationTable.MCSV);
			}
			else
			{
				top5HelperHolderArr[i].SetActive(false);
			}
		}
		// The friend block is filled only when a friend uid exists. frdCardButton stays null
		// otherwise, and CloseUserProfolio relies on that to skip it.
		if (!string.IsNullOrEmpty(userPortfolioData.topUsedFriendUid))
		{
			GameObject object4 = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(1, fdBtnHolder);
			frdCardButton = object4.GetComponent<CardButton>();
			CardButtonData cbData4 = new CardButtonData(userPortfolioData.topUsedFriendCard);
			frdCardButton.Init(cbData4, null, true, false, false);
			fdNameLabel.text = userPortfolioData.topUsedFriendName;
			fdStatusLabel.text = userPortfolioData.topUsedFriendStatus;
			fdLvLabel.text = string.Concat("Lv.", userPortfolioData.topUsedFriendLevel);
			fdUsedTimeLabel.text = string.Concat(userPortfolioData.topUsedFriendUseCount, " ", LM.Text("LABEL_TIMES", TranslationTable.MCSV));
			// Seconds since the friend's last login. At 86400 or more it shows whole days, so
			// 90000 gives 1. Above 3600 it shows whole hours, so 7200 gives 2. Anything else shows
			// minutes, so exactly 3600 gives 60 minutes and 3000 gives 50. Each result is
			// truncated by the int cast.
			int num = (int)ServerTime.getCurrentTimeStamp() - userPortfolioData.topUsedFriendLastLogin;
			if (num >= 86400)
			{
				int num2 = (int)((float)num / 86400f);
				// The localized text serves as the format string, and the computed count fills its
				// first placeholder.
				fdOnlineLabel.text = string.Format(LM.Text("LABEL_LAST_ONLINE_DAY", TranslationTable.MCSV), num2);
			}
			else if (num > 3600)
			{
				int num3 = (int)((float)num / 3600f);
				fdOnlineLabel.text = string.Format(LM.Text("LABEL_LAST_ONLINE_HOUR", TranslationTable.MCSV), num3);
			}
			else
			{
				int num4 = (int)((float)num / 60f);
				fdOnlineLabel.text = string.Format(LM.Text("LABEL_LAST_ONLINE_MINUTE", TranslationTable.MCSV), num4);
			}
		}
	}

	/// <summary>
	/// A non-empty mail is shown as it is. Otherwise the linked text is shown, with the name in
	/// parentheses when one exists: name "A" with no mail gives "&lt;linked text&gt; (A)".
	/// </summary>
	public void SetFBEmail(string name, string mail)
	{
		if (!string.IsNullOrEmpty(mail))
		{
			fbStatusLabel.text = mail;
		}
		else
		{
			string text = LM.Text("LABEL_FACEBOOK_HIDDENMAIL", "Linked to Facebook", "已綁定 Facebook", null, TranslationTable.MCSV);
			string text2 = string.Empty;
			if (!string.IsNullOrEmpty(name))
			{
				text2 = " (" + name + ")";
			}
			fbStatusLabel.text = text + text2;
		}
	}

	/// <summary>
	/// Undoes ShowUserProfolio. It hides the cover and scroll bar, returns every pooled button to
	/// pool 1, clears the lists and drops the data, so the next open needs a fresh fetch.
	/// </summary>
	public void CloseUserProfolio()
	{
		MenuSceneSingleton<MenuController>.GetInstance().gridViewCover.gameObject.SetActive(false);
		// The bar object is deactivated in the callback handed to ShowScrollBar, not immediately.
		scrollViewSetter.ShowScrollBar(false, GameTools.CreateCallback(delegate
		{
			scrollViewSetter.scrollBar.gameObject.SetActive(false);
		}));
		// Zeroing the momentum stops leftover scroll motion from carrying into the next open.
		scrollViewSetter.scrollView.currentMomentum = Vector3.zero;
		// The bound of 5 matches SetData's slot loop, and each index is checked against its own
		// list because the lists can differ in length.
		for (int i = 0; i < 5; i++)
		{
			if (i < cardBtnList.Count)
			{
				MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(cardBtnList[i].gameObject, 1);
			}
			if (i < top5LeaderList.Count)
			{
				MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(top5LeaderList[i].gameObject, 1);
			}
			if (i < top5FdList.Count)
			{
				MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(top5FdList[i].gameObject, 1);
			}
		}
		if (frdCardButton != null)
		{
			MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(frdCardButton.gameObject, 1);
		}
		// The lists are cleared only after every button is returned, so the next SetData appends
		// to empty lists. Nulling frdCardButton keeps it from being returned twice.
		top5LeaderList.Clear();
		top5FdList.Clear();
		cardBtnList.Clear();
		frdCardButton = null;
		ClearPortfolioData();
	}

	private void ClearPortfolioData()
	{
		userPortfolioData = null;
	}
}
