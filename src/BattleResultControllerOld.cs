/*
 * Runs the battle result screen. LoadResultAPI loads the pre-battle level, exp and coin snapshot
 * into YPData.last*, and LoadResult lays out the new reward cards from the object pool.
 * StartShowResult then chains coroutines: it counts up coins and exp, runs one
 * StartLevelUpAnimation per level gained, ends with StartFinalLevelUpAnimation and reveals the
 * cards in StartShowReward. The top screen button is rebound at each stage: to SkipLevelUp, then
 * ShowAllReward, then BackToWorldMap. MoveOutBattleResultCompleted hands the pooled cards back
 * when the screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleResultControllerOld : MenuSceneSingleton<BattleResultControllerOld>
{
	public UISprite upperHolder;

	public UISprite lowerHolder;

	/// <summary>
	/// Resting position of upper holder, captured in Start before LoadResult moves it off-screen;
	/// StartShowReward tweens back to it.
	/// </summary>
	private Vector3 _targetPos1 = default(Vector3);

	/// <summary>
	/// Resting position of lower holder, used the same way as _targetPos1.
	/// </summary>
	private Vector3 _targetPos2 = default(Vector3);

	public SimpleButton topScreenButton;

	public SimpleButton shareBtn;

	public UILabel stageNameLabel;

	public UILabel floorNameLabel;

	public UILabel getCoinLabel;

	public UILabel getExpLabel;

	public UILabel lvLabel;

	public UILabel expLabel;

	public UISprite expBar;

	public GameObject rewardHolder;

	public UISprite[] rewardHolderArr;

	public UITexture[] cardEffectArr;

	public ResultLootData resultRewardData;

	/// <summary>
	/// True from LoadResult until every reward card is shown, by StartShowReward or ShowAllReward.
	/// </summary>
	public bool isPlaying;

	/// <summary>
	/// Pooled card buttons for this result, one per new card, index-matched to rewardHolderArr and
	/// cardEffectArr; emptied in MoveOutBattleResultCompleted.
	/// </summary>
	public List<LightCardButton> lightCardBtnList = new List<LightCardButton>();

	private List<bool> _isNewCollectList = new List<bool>();

	public UILabel topLevelLabel;

	public UILabel topCoinLabel;

	public UILabel topExpPerLabel;

	public UISprite topExpBar;

	/// <summary>
	/// Total exp from this battle; the final animation snaps the gained-exp label to it.
	/// </summary>
	private int _remainExp;

	/// <summary>
	/// Exp still left after the level-ups animated so far.
	/// </summary>
	private int _remainExp2;

	/// <summary>
	/// Gained exp currently shown in getExpLabel.
	/// </summary>
	private int _tempExp;

	/// <summary>
	/// Gained exp accumulated over completed level-up passes; added onto each new pass.
	/// </summary>
	private int _tempExp2;

	/// <summary>
	/// Pixel width of expBar at 100%; bar widths are this times the level fraction.
	/// </summary>
	public int expBarWidth = 330;

	/// <summary>
	/// Only the first instance registers as the singleton; later ones leave _instance unchanged.
	/// </summary>
	private void Awake()
	{
		if (MenuSceneSingleton<BattleResultControllerOld>._instance == null)
		{
			MenuSceneSingleton<BattleResultControllerOld>._instance = this;
		}
	}

	private void Start()
	{
		// Read here, before LoadResult overwrites the positions, so the tweens have the real
		// layout targets.
		_targetPos1 = upperHolder.transform.localPosition;
		_targetPos2 = lowerHolder.transform.localPosition;
		shareBtn.Init(GameTools.CreateCallback(MenuSceneSingleton<MenuController>.GetInstance().DummyShare));
	}

	public void LoadResultAPI()
	{
		topScreenButton.gameObject.SetActive(value: true);
		topScreenButton.ClearAllCallback();
		Debug.Log("LoadResultAPI");
		_isNewCollectList.Clear();
		for (int i = 0; i < cardEffectArr.Length; i++)
		{
			cardEffectArr[i].gameObject.SetActive(value: false);
		}
		// Each value defaults to the current user data when no pref is stored. Last then equals
		// current, and no level-up is animated.
		YPData.lastExp = MH.MPlayerPrefs.LoadPref("YPData.lastExp", YPData.userData.exp);
		YPData.lastNextLvExp = MH.MPlayerPrefs.LoadPref("YPData.lastNextLvExp", YPData.userData.nextLvExp);
		YPData.lastLv = MH.MPlayerPrefs.LoadPref("YPData.lastLv", YPData.userData.lv);
		YPData.lastCoin = MH.MPlayerPrefs.LoadPref("YPData.lastCoin", YPData.userData.gold);
		MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
		topLevelLabel.text = YPData.lastLv.ToString();
		// Fraction of the current level already filled. Example: sumUpExp 1000, nextLvExp 500,
		// lastExp 1250 gives (1250-1000)/500 = 0.5, shown as "50%".
		float num = (float)(YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp) / (float)UserLevelManager.levelDataDic[YPData.lastLv].nextLvExp;
		topExpPerLabel.text = (int)(num * 100f) + "%";
		Debug.Log("percent == " + num);
		MenuSceneSingleton<MenuMainController>.GetInstance().SetCoinLabelValue(YPData.lastCoin);
	}

	public void LoadResult()
	{
		// Points the world map at the floor just played, so returning lands on it.
		MenuSceneSingleton<WorldMapController>.GetInstance().currentZoneId = YPData.curFloorData.zoneId;
		MenuSceneSingleton<WorldMapController>.GetInstance().currentStageId = YPData.curFloorData.stageId;
		MenuSceneSingleton<WorldMapController>.GetInstance().currentFloorId = YPData.curFloorData.floorId;
		MenuSceneSingleton<WorldMapController>.GetInstance().selectFloorInfo = YPData.curFloorData;
		Debug.Log("LoadResult");
		isPlaying = true;
		// Holders start displaced (upper raised, lower shifted left and hidden) and are tweened
		// into place in StartShowReward.
		upperHolder.transform.localPosition = new Vector3(0f, 100f, 0f);
		lowerHolder.transform.localPosition = new Vector3(-100f, _targetPos2.y, 0f);
		lowerHolder.alpha = 0f;
		lowerHolder.gameObject.SetActive(value: false);
		getCoinLabel.text = "0";
		getExpLabel.text = "0";
		// Resets every slot to the empty icon, so slots without a new card stay empty.
		for (int i = 0; i < rewardHolderArr.Length; i++)
		{
			rewardHolderArr[i].spriteName = "icon_empty";
			rewardHolderArr[i].alpha = 1f;
		}
		// Card j uses rewardHolderArr[j] and later cardEffectArr[j], so both arrays need at least
		// as many entries as newCardIdList.
		for (int j = 0; j < resultRewardData.newCardIdList.Count; j++)
		{
			GameObject @object = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(5, rewardHolder, isZeroPos: true);
			LightCardButton component = @object.GetComponent<LightCardButton>();
			lightCardBtnList.Add(component);
			component.InitMonster(YPData.userData.cardDic[resultRewardData.newCardIdList[j]].monsterId);
			@object.transform.localPosition = rewardHolderArr[j].transform.localPosition;
			@object.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
			// Kept hidden until StartShowReward or ShowAllReward reveals it.
			@object.SetActive(value: false);
			Monster monster = YPData.userData.cardDic[resultRewardData.newCardIdList[j]].monster;
			// The slot frame shows the card's rarity: 3 stars or fewer, 4, 5, and 6 or more each
			// get their own icon.
			if (monster.star <= 3)
			{
				rewardHolderArr[j].spriteName = "icon_copper";
			}
			else if (monster.star == 4)
			{
				rewardHolderArr[j].spriteName = "icon_sliver";
			}
			else if (monster.star == 5)
			{
				rewardHolderArr[j].spriteName = "icon_gold";
			}
			else if (monster.star >= 6)
			{
				rewardHolderArr[j].spriteName = "icon_whitegold";
			}
		}
		StartCoroutine(StartShowResult());
	}

	public IEnumerator StartShowResult()
	{
		Debug.Log("StartShowResult");
		// A tap during the count-up jumps straight to the final values.
		topScreenButton.Init(GameTools.CreateCallback(SkipLevelUp));
		float oldExpPer = (float)(YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp) / (float)UserLevelManager.levelDataDic[YPData.lastLv].nextLvExp;
		lvLabel.text = "LV." + YPData.lastLv + "(" + (int)(oldExpPer * 100f) + "%)";
		expLabel.text = PublicString.ToCommaString(YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp) + "/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[YPData.lastLv].nextLvExp) + " Exp";
		// With expBarWidth 330 and 50% filled, the bar is 165 wide.
		expBar.width = (int)((float)expBarWidth * oldExpPer);
		yield return CoroutineReturnHelper.shortWait0200;
		// Counts getCoinLabel up from 0 to the coin reward while the top coin label moves from the
		// old gold to the current gold.
		AnimationHelper.ChangeValueLabel(getCoinLabel, 0, resultRewardData.coin, string.Empty, string.Empty, _1000Separter: true, 4, 0.03f);
		StartCoroutine(MenuSceneSingleton<MenuMainController>.GetInstance().StartChangeCoinLabel(YPData.lastCoin, YPData.userData.gold, 6, 0.06f));
		yield return CoroutineReturnHelper.shortWait0050;
		_remainExp = resultRewardData.exp;
		// Levels gained. Above zero, one StartLevelUpAnimation per level runs before the final
		// pass; otherwise only the final pass runs.
		int num = YPData.userData.lv - YPData.lastLv;
		// Nothing has been carried over from earlier levels yet.
		_tempExp2 = 0;
		if (num > 0)
		{
			StartCoroutine(StartLevelUpAnimation(YPData.lastLv, YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp, YPData.userData.lv));
		}
		else
		{
			_remainExp2 = resultRewardData.exp;
			StartCoroutine(StartFinalLevelUpAnimation(YPData.lastLv, YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp));
		}
	}

	public IEnumerator StartLevelUpAnimation(int startLv, int startExp, int endLv)
	{
		bool isLasLv = false;
		// True when this pass fills the last level before the new one, so the next step is the
		// final pass.
		if (startLv == endLv - 1)
		{
			isLasLv = true;
		}
		// Starts from the part of the level already filled, so the bar continues from where it
		// stood. Adding twice the frame time means a bar filled from zero takes about half a
		// second.
		float deltaTime = (float)startExp / (float)UserLevelManager.levelDataDic[startLv].nextLvExp;
		while (deltaTime < 1f)
		{
			deltaTime += Time.deltaTime * 2f;
			// The bar and percent use an eased curve, clamped to 1 since deltaTime can overshoot
			// on the last frame.
			float num = GameMaths.EaseOutQuart(0f, 1f, deltaTime / 1f);
			if (num > 1f)
			{
				num = 1f;
			}
			expBar.width = (int)((float)expBarWidth * num);
			int num2 = (int)((float)UserLevelManager.levelDataDic[startLv].nextLvExp * num);
			// Gained exp so far: the linear position in cumulative exp, minus the cumulative exp
			// at the start of this pass, plus exp carried from earlier passes.
			_tempExp = (int)GameMaths.Linear(UserLevelManager.levelDataDic[startLv].sumUpExp, UserLevelManager.levelDataDic[startLv].nextLvExpSumUp, deltaTime / 1f) - (startExp + UserLevelManager.levelDataDic[startLv].sumUpExp) + _tempExp2;
			getExpLabel.text = PublicString.ToCommaString(_tempExp);
			lvLabel.text = "LV." + startLv + "(" + (int)(num * 100f) + "%)";
			expLabel.text = PublicString.ToCommaString(num2) + "/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[startLv].nextLvExp) + " Exp";
			topExpPerLabel.text = (int)(num * 100f) + "%";
			MenuSceneSingleton<MenuMainController>.GetInstance().SetExpBar(num);
			yield return 1;
		}
		// Carries this pass's gain into the next pass and records how much exp is left.
		_tempExp2 = _tempExp;
		_remainExp2 = _remainExp - _tempExp;
		// Shows the next level at 0% before the next pass starts.
		expBar.width = 0;
		lvLabel.text = "LV." + (startLv + 1) + "(0%)";
		expLabel.text = "0/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[startLv + 1].nextLvExp) + " Exp";
		topExpPerLabel.text = "0%";
		topLevelLabel.text = (startLv + 1).ToString();
		MenuSceneSingleton<MenuMainController>.GetInstance().SetExpBar(0f);
		yield return CoroutineReturnHelper.shortWait0100;
		// Each pass starts the next as a new coroutine. Example: lastLv 3, new lv 5 runs (3, x,
		// 5), then (4, 0, 5), then the final pass at level 5 from 0.
		if (!isLasLv)
		{
			StartCoroutine(StartLevelUpAnimation(startLv + 1, 0, endLv));
		}
		else
		{
			StartCoroutine(StartFinalLevelUpAnimation(startLv + 1, 0));
		}
	}

	public IEnumerator StartFinalLevelUpAnimation(int lv, int startExp)
	{
		// Tapping can no longer skip once the last level is filling.
		topScreenButton.ClearAllCallback();
		float targetPer = 0f;
		// Fraction of the new level that the current exp reaches; the bar stops here.
		targetPer = (float)(YPData.userData.exp - UserLevelManager.levelDataDic[lv].sumUpExp) / (float)UserLevelManager.levelDataDic[lv].nextLvExp;
		Debug.Log("targetPer == " + targetPer);
		// If the start fraction already reaches targetPer, the loop is skipped and the labels keep
		// their earlier values.
		float deltaTime = (float)startExp / (float)UserLevelManager.levelDataDic[lv].nextLvExp;
		// Unlike the level-up passes, this fill is linear and stops at targetPer, not 1.
		while (deltaTime < targetPer)
		{
			deltaTime += Time.deltaTime * 2f;
			float ratio = deltaTime;
			if (ratio > targetPer)
			{
				ratio = targetPer;
			}
			expBar.width = (int)((float)expBarWidth * ratio);
			int exp = (int)((float)UserLevelManager.levelDataDic[lv].nextLvExp * ratio);
			_tempExp = exp + _tempExp2;
			// On the last step the labels take exact values instead of float-derived ones: the
			// full reward exp and the precise exp within the level.
			if (ratio == targetPer)
			{
				_tempExp = _remainExp;
				exp = YPData.userData.exp - UserLevelManager.userLevel.sumUpExp;
			}
			getExpLabel.text = PublicString.ToCommaString(_tempExp);
			lvLabel.text = "LV." + lv + "(" + (int)(ratio * 100f) + "%)";
			expLabel.text = PublicString.ToCommaString(exp) + "/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[lv].nextLvExp) + " Exp";
			topExpPerLabel.text = (int)(ratio * 100f) + "%";
			MenuSceneSingleton<MenuMainController>.GetInstance().SetExpBar(ratio);
			yield return 1;
		}
		// Refreshes the shared user display only after the exp animation ends.
		MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
		yield return CoroutineReturnHelper.shortWait0100;
		StartCoroutine(StartShowReward());
	}

	public IEnumerator StartShowReward()
	{
		// Slides the upper holder back to its saved position, then brings in the lower holder with
		// a slide and fade-in.
		Hashtable ht = MHTween.TableSet5(_targetPos1, AnimationTime.MenuTransitionMoveIn, ignoreTimeScale: true, GoEaseType.Linear);
		MHTween.Do(upperHolder.gameObject, TweenAction.MoveTo, ht);
		yield return CoroutineReturnHelper.shortWait0100;
		lowerHolder.gameObject.SetActive(value: true);
		Hashtable ht2 = MHTween.TableSet5(_targetPos2, AnimationTime.MenuTransitionMoveIn, ignoreTimeScale: true, GoEaseType.Linear);
		MHTween.Do(lowerHolder.gameObject, TweenAction.MoveTo, ht2);
		AnimationHelper.FadeUIWidget(lowerHolder, 0f, 1f, AnimationTime.MenuTransitionFadeIn);
		// While cards are being revealed, a tap reveals the rest at once.
		topScreenButton.Init(GameTools.CreateCallback(ShowAllReward));
		yield return CoroutineReturnHelper.shortWait0100;
		// Reveals cards one at a time. Each hides its slot frame and plays its card effect and
		// sound.
		for (int i = 0; i < lightCardBtnList.Count; i++)
		{
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.ShowCardIcon);
			lightCardBtnList[i].gameObject.SetActive(value: true);
			rewardHolderArr[i].alpha = 0f;
			ShowEffect(cardEffectArr[i]);
			yield return CoroutineReturnHelper.shortWait0050;
		}
		// Once all cards are out, a tap leaves the result screen.
		topScreenButton.Init(GameTools.CreateCallback(BackToWorldMap));
		isPlaying = false;
	}

	public void ShowEffect(UITexture effect)
	{
		effect.gameObject.SetActive(value: true);
		// Scales up from zero, then fades out; the completion callback deactivates the effect so
		// it is hidden for the next reveal.
		effect.gameObject.transform.localScale = Vector3.zero;
		Hashtable ht = MHTween.TableSet7(new Vector3(1f, 1f, 1f), 1f, GoEaseType.Linear);
		MHTween.Do(effect.gameObject, TweenAction.ScaleTo, ht);
		AnimationHelper.FadeUIWidget(effect, 1f, 0f, 0.4f, 0.6f, EaseType.Default, GameTools.CreateCallback(delegate
		{
			effect.gameObject.SetActive(value: false);
		}));
	}

	public void SkipLevelUp()
	{
		Debug.Log("SkipLevelUp");
		topScreenButton.ClearAllCallback();
		// Stops the level-up chain and any other coroutines started on this object, then writes
		// the final values directly.
		StopAllCoroutines();
		getCoinLabel.text = PublicString.ToCommaString(resultRewardData.coin);
		getExpLabel.text = PublicString.ToCommaString(resultRewardData.exp);
		lvLabel.text = "LV." + YPData.userData.lv + "(" + (int)(YPData.userData.expPercentage * 100f) + "%)";
		// Takes the start of the current level from the previous level's nextLvExpSumUp, so
		// levelDataDic needs an entry for lv - 1.
		expLabel.text = PublicString.ToCommaString(YPData.userData.exp - UserLevelManager.levelDataDic[YPData.userData.lv - 1].nextLvExpSumUp) + "/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[YPData.userData.lv].nextLvExp) + " Exp";
		expBar.width = (int)((float)expBarWidth * YPData.userData.expPercentage);
		MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
		// Skipping still plays the reward reveal.
		StartCoroutine(StartShowReward());
	}

	public void ShowAllReward()
	{
		// Stops the one-by-one reveal loop; only cards it has not reached yet get their effect
		// here.
		StopAllCoroutines();
		for (int i = 0; i < lightCardBtnList.Count; i++)
		{
			if (!lightCardBtnList[i].gameObject.activeSelf)
			{
				ShowEffect(cardEffectArr[i]);
				lightCardBtnList[i].gameObject.SetActive(value: true);
				rewardHolderArr[i].alpha = 0f;
			}
		}
		// Plays the reveal sound once for the whole batch, not per card.
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.ShowCardIcon);
		topScreenButton.Init(GameTools.CreateCallback(BackToWorldMap));
		isPlaying = false;
	}

	public void BackToWorldMap()
	{
		for (int i = 0; i < YPData.userData.friendList.Count; i++)
		{
			Debug.Log("YPData.userData.friendList i == " + i + " id == " + YPData.userData.friendList[i].friendId);
		}
		Debug.Log("YPData.userData.lastFriendId == " + YPData.userData.lastFriendId);
		// When the battle helper's id is longer than 4 characters and the helper is not of type
		// Friend or FacebookAndFriend, FriendRequestManager gets the helper's data and navigation
		// stops here.
		if (YPData.curFriendData.friendId.Length > 4 && YPData.curFriendData.type != BattleHelperType.Friend && YPData.curFriendData.type != BattleHelperType.FacebookAndFriend)
		{
			FriendRequestManager.GetInstance().ReceiveFriendData(YPData.curFriendData.friendName, YPData.curFriendData.lv.ToString(), YPData.curFriendData.statusMessage, YPData.curFriendData.lastLoginTimeStamp, YPData.curFriendData.friendCard, needToSave: true);
			return;
		}
		// OK (retry) shifts the middle content to 7; cancel shifts it to 2, the same as the other
		// branches.
		SimpleCallback okCallback = new SimpleCallback(new Action(delegate
		{
			topScreenButton.gameObject.SetActive(value: false);
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(7);
		}));
		SimpleCallback cancelCallback = new SimpleCallback(new Action(delegate
		{
			topScreenButton.gameObject.SetActive(value: false);
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(2);
		}));
		// Retry is offered only when stamina covers the floor's cost and the inventory is not
		// overloaded.
		if (YPData.userData.stamina >= YPData.curFloorData.stamina && !YPData.userData.isInventoryOverload)
		{
			// The floor counts as open if it has a start stamp and the current time is before its
			// end, or if both stamps are zero.
			if ((YPData.curFloorData.startTimeStamp > 0 && GameTools.GetCurrentTimeStamp() < YPData.curFloorData.endTimeStamp) || (YPData.curFloorData.startTimeStamp == 0L && YPData.curFloorData.endTimeStamp == 0L))
			{
				Debug.Log("TEST1");
				DialogManager.GetInstance().ShowMessageDialog(LM.Text("LABEL_RETRY_BATTLE"), LM.Text("LABEL_RETRY_BATTLE") + "?", okCallback, cancelCallback, DialogButtonType.TwoButtons);
			}
			else
			{
				Debug.Log("TEST2");
				topScreenButton.gameObject.SetActive(value: false);
				MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(2);
			}
		}
		else
		{
			Debug.Log("TEST3");
			topScreenButton.gameObject.SetActive(value: false);
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(2);
		}
	}

	public void BackToInventroy()
	{
		topScreenButton.gameObject.SetActive(value: false);
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(1);
	}

	public void MoveOutBattleResultCompleted()
	{
		Debug.Log("MoveOutBattleResultCompleted");
		DialogManager.GetInstance().KillAllDialogs();
		ResourcesManager.GetInstance().ClearAllBgmFromDic();
		BaseSingleton<AudioManager>.GetInstance().PlayBGMusic(BGMusic.MAP_BGM);
		// Returns each card to pool 5 with scale reset from 0.85 to one and the object active, for
		// the next user of the pool.
		for (int i = 0; i < lightCardBtnList.Count; i++)
		{
			MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(lightCardBtnList[i].gameObject, 5);
			lightCardBtnList[i].gameObject.transform.localScale = Vector3.one;
			lightCardBtnList[i].gameObject.SetActive(value: true);
		}
		// Clearing the list keeps the next LoadResult from appending to the old cards.
		lightCardBtnList.Clear();
		MenuSceneSingleton<MenuController>.GetInstance().ClearMCORecordList();
	}
}
