/*
 * Runs the post-battle result screen as a one-way chain of presentation states. Init prepares
 * labels, the leader monster and the player exp bar from saved pre-battle values. LoadResult
 * stores what the server returned in FloorEndReturnData. StartAnimation plays the clear intro and
 * enters ShowCoinGain. From there ChangeState dispatches each stage, and each stage moves to the
 * next itself when its tween, coroutine or dialog callback finishes, so stat counters, player
 * level-up, dialogs, character exp, new cards, rank or finite-cycle scores, missions, unlocks and
 * friend requests play in order before the buttons appear; Retry or Quit then leave through an
 * optional story scene and tear down shared YPData.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MH;
using static ReturnJSONData;
using UnityEngine;
using System;

/// <summary>
/// Most steps run as Unity coroutines or GoKit tweens (Go.to) on this component, so
/// StopAllCoroutines in a skip method stops every coroutine running here, not only the one being
/// skipped.
/// </summary>
public class BattleResultController : MonoBehaviour
{
    /// <summary>
    /// Atlas put onto each new-card button's monster icon in LoadResult, so the icon shows a sprite
    /// chosen from the card's rarity rather than the regular card frame.
    /// </summary>
    public UIAtlas cardAtlas;
	
	/// <summary>
	/// Init sets its manual width and height from the content size; those two numbers then size the
	/// background and place and scale the leader monster.
	/// </summary>
	public UIRoot uiRoot;

    /// <summary>
    /// Background object kept hidden from Init until StartAnimation turns it on.
    /// </summary>
    public GameObject goBg;

	/// <summary>
	/// Parent that StartAnimation moves bgTexture under before toggling it off and on.
	/// </summary>
	public Transform mask;

    public UISprite maskSprite;

	/// <summary>
	/// Shows YPData.bossCaptureScreen; _ClearUp destroys that texture when leaving the screen.
	/// </summary>
	public UITexture bgTexture;
	
	/// <summary>
	/// Instance of the team leader's prefab; stays null if the prefab never reached
	/// monsterPrefabDic, and StartAnimation then shows nothing.
	/// </summary>
	private GameObject _leaderMonster;

	/// <summary>
	/// Transforms moved up 50 units when the rank or finite-cycle panel slides in.
	/// </summary>
	public Transform[] completeGroup;

    //Animation
    public Animator clearAnimator;

    /// <summary>
    /// Hidden on a lost or quit battle, where the complete sprite is swapped instead.
    /// </summary>
    public GameObject[] goClearWord;

    public UISprite floorCompleteSprite;

    public UILabel stageLabel;

    public UILabel floorLabel;

    /// <summary>
    /// Group holding the stat counters; faded to 0 when the rank or finite-cycle panel replaces it.
    /// </summary>
    public UIWidget collectGroup;
	
    public UILabel highestDmg;

    public UILabel highestCombo;

    public UILabel highestChain;

    public UILabel coinGain;

    public UILabel expGain;

    public UIWidget expGroup;

    public UILabel lvLabel;

    public UISprite expBar;

    public UILabel expPercentage;

    public UILabel expAmount;

    public UIWidget cardGroup;

    /// <summary>
    /// Shared reward slots: the first _monNo hold the new monster cards, and item containers are
    /// parented under the slots after them, so the array must be at least as long as cards plus
    /// items.
    /// </summary>
    public CardButton[] cardButton;
	
	/// <summary>
	/// Replaced in LoadResult only when itemIDList is non-null; the ShowCard state reads its Length
	/// to decide whether rewards exist.
	/// </summary>
	public UserItem[] l2dItem;
	
    /// <summary>
    /// Passed together with cardButton to the new-card dialog.
    /// </summary>
    public GameObject[] goBack;
	
	public UISprite[] iconSprite; 

    public UIWidget buttonGroup;

    public UIButton retryButton;

    public UIButton quitButton;
	
	public UISprite fadeIn;
	
	public UIPanel bottomPanel;
	
    public UIWidget characterLvUpGroup;

    /// <summary>
    /// charIcons, charBkIcons, charLvLabels, charExpLabels and expBars are parallel arrays indexed
    /// by team slot 0 to 4.
    /// </summary>
    public CardButton[] charIcons;
	
    public GameObject[] charBkIcons;

    public UILabel[] charLvLabels;

    public UILabel[] charExpLabels;

    /// <summary>
    /// A width of 93 is treated as a full bar by every exp-bar calculation here.
    /// </summary>
    public UISprite[] expBars;
	
	/// <summary>
	/// Template cloned once per character that levels up, then faded and destroyed.
	/// </summary>
	public UISprite levelUpWording;
	
    /// <summary>
    /// Character exp earned this floor; above 0 it means the character panel is shown and scrolled
    /// away later, at 0 that panel is skipped.
    /// </summary>
    private int _stageExp;

    /// <summary>
    /// Card ids the server reports as levelled up; decides which team slots play the level-up bar.
    /// </summary>
    private List<int> _levelUpID;

    public UIPanel rankPanel;  

    public UILabel rankMaxChain;

    public UILabel rankMaxChainScore;

    public UILabel rankCombo;

    public UILabel rankComboScore;

    public UILabel rankRound;

    public UILabel rankRoundScore;

    public UILabel rankTime;

    public UILabel rankTimeScore;

    public UILabel rankDamage;

    public UILabel rankDamageScore;

    public UILabel rankScore;

    public UISprite rankSprite;

    public UIPanel finiteCyclePanel;

    public UILabel finiteCycleFloor;

    public UILabel finiteCycleFloorScore;

    public UILabel finiteCycleCompleteBonus;

    public UILabel finiteCycleSpecialBonus;

    public UILabel finiteCycleScore;

    public UILabel coinGainLabel;

    public UILabel expGainLabel;

    public UILabel highestDmgLabel;

    public UILabel highestComboLabel;

    public UILabel highestChainLabel;

    public UILabel retryLabel;

    public UILabel menuLabel;

    public UILabel rankMaxChainLabel;

    public UILabel rankComboLabel;

    public UILabel rankRoundLabel;

    public UILabel rankTimeLabel;

    public UILabel rankDamageLabel;

    public UILabel rankLabel;

    public UILabel scoreLabel;

    public UILabel finiteCycleFloorLabel;

    public UILabel finiteCycleCompleteBonusLabel;

    public UILabel finiteCycleSpecialBonusLabel;

    public UILabel finiteCycleTotalLabel;

    public UILabel finiteCycleScoreLabel;

	public L2DInvSmallItemContainer l2dBoxContainer;
	
	public GameObject goLevelupEffectBar;
	
	public GameObject goLevelupEffectBall;
	
	public Animator levelupAnimate;
	
	/// <summary>
	/// Final rank sub-scores from the server, used as tween targets and by _SkipRank.
	/// </summary>
	private int _maxChainScore;

    private int _comboScore;

    private int _roundScore;

    private int _timeScore;

    private int _damageScore;

    private int _rankScore;	
	
    /// <summary>
    /// Rank string from the server; its upper-case form is used as the rank sprite name and to pick
    /// the rank sound.
    /// </summary>
    private string _rank;

    private int _maxDamage;

    private int _maxCombo;

    private int _maxChain;
	
    /// <summary>
    /// These properties wrap the *TweenScore fields, because GoKit's intProp animates a member by
    /// its name string; renaming one without changing the string in _ShowRank or _ShowFiniteCycle
    /// stops the count.
    /// </summary>
    public int MaxChainScore { get { return _maxChainTweenScore; } set { _maxChainTweenScore = value; } }
    public int ComboScore { get { return _comboTweenScore; } set { _comboTweenScore = value; } }
    public int RoundScore { get { return _roundTweenScore; } set { _roundTweenScore = value; } }
    public int TimeScore { get { return _timeTweenScore; } set { _timeTweenScore = value; } }
    public int DamageScore { get { return _damageTweenScore; } set { _damageTweenScore = value; } }
    public int Score { get { return _rankTweenScore; } set { _rankTweenScore = value; } }

    /// <summary>
    /// The tween fields hold the value currently on screen during a count, starting at 0.
    /// </summary>
    private int _maxChainTweenScore;

    private int _comboTweenScore;

    private int _roundTweenScore;

    private int _timeTweenScore;

    private int _damageTweenScore;

    private int _rankTweenScore;

    /// <summary>
    /// Finite-cycle results from LoadResult; the *TweenScore fields below are the animated copies
    /// shown through the properties that follow.
    /// </summary>
    private int _floor;

    private int _floorScore;

    private int _completeBonusScore;

    private int _specialBonusScore;

    private int _finiteCycleScore;

    private int _floorTweenScore;

    private int _completeBonusTweenScore;

    private int _specialBonusTweenScore;

    private int _finiteCycleTweenScore;
    public int FloorScore { get { return _floorTweenScore; } set { _floorTweenScore = value; } }
    public int CompleteBonusScore { get { return _completeBonusTweenScore; } set { _completeBonusTweenScore = value; } }
    public int SpecialBonusScore { get { return _specialBonusTweenScore; } set { _specialBonusTweenScore = value; } }
    public int FiniteCycleScore { get { return _finiteCycleTweenScore; } set { _finiteCycleTweenScore = value; } }

    /// <summary>
    /// Set by ChangeState before any stage runs; Skip and Quit decide what to do from it.
    /// </summary>
    private BattleResultState _state;
    public BattleResultState State { get { return _state; } }

    /// <summary>
    /// Backs CoinGain, the value on screen during the coin count; the target is
    /// resultRewardData.coin.
    /// </summary>
    private int _coinInt;
    public int CoinGain { get { return _coinInt; } set { _coinInt = value; } }

    private int _expInt;
    public int ExpGain { get { return _expInt; } set { _expInt = value; } }

    private int _highestDmg;
    public int HighestDamage { get { return _highestDmg; } set { _highestDmg = value; } }

    private int _highestCombo;
    public int HighestCombo { get { return _highestCombo; } set { _highestCombo = value; } }

    private int _highestChain;
    public int HighestChain { get { return _highestChain; } set { _highestChain = value; } }

    /// <summary>
    /// Filled by the caller before LoadResult; supplies coin, exp, new card ids and item ids.
    /// </summary>
    public ResultLootData resultRewardData;

    private GoTween _posTween;

    private GoTween _alphaTween;

    /// <summary>
    /// The stat count currently running; each skip method destroys it so a late update cannot
    /// overwrite the final text.
    /// </summary>
    private GoTween _valueTween;
    /// <summary>
    /// Bookkeeping for the player level-up animation: _tempExp2 carries _tempExp from one level's
    /// run into the next, and _remainExp2 is set to the reward exp when no level was gained.
    /// </summary>
    private int _remainExp;
    private int _remainExp2;
    private int _tempExp;
    private int _tempExp2;
	
    /// <summary>
    /// Number of new monster cards; item slots start at this index and ShowCard uses it to decide
    /// whether to open the new-card dialog.
    /// </summary>
    private int _monNo;
	
    /// <summary>
    /// Reset in Init and set from the server in LoadResult; only when true does the stage-complete
    /// dialog appear.
    /// </summary>
    public bool isStageClear = false;
	
    /// <summary>
    /// True only when the server returned a non-empty stageUnlocked array, which is kept in
    /// _unlockStageArray.
    /// </summary>
    private bool _isUnlockStage;
	
    private int[] _unlockStageArray;

    /// <summary>
    /// Must run before LoadResult and StartAnimation: it hides effect objects, starts the leader
    /// load, points the world map at the current floor, fills fixed labels and draws the exp bar at
    /// its pre-battle value.
    /// </summary>
    public void Init()
    {
        goLevelupEffectBar.SetActive(false);
        goLevelupEffectBall.SetActive(false);
        levelupAnimate.gameObject.SetActive(false);
        // The root uses this measured size instead of a fixed design size, so every later position
        // built from uiRoot.manualHeight follows the device.
        Vector3 contentSize = GameMaths.GetContentWidthAndHeight();
        uiRoot.manualWidth = (int)contentSize.x;
        uiRoot.manualHeight = (int)contentSize.y;
        goBg.SetActive(false);

        if(clearAnimator != null)
        {
            clearAnimator.gameObject.SetActive(false);
        }

        // On a lost or quit battle the clear words are hidden and the complete sprite is swapped
        // to another sprite; MakePixelPerfect resizes the widget to that sprite's own size.
        if(YPData.gameState == GameState.LoseBattle || YPData.gameState == GameState.QuitBattle)
        {
            for(int i=0; i<goClearWord.Length;i++)
            {
                goClearWord[i].SetActive(false);
            }
            floorCompleteSprite.spriteName = "TO BE CONTINUED";
            floorCompleteSprite.MakePixelPerfect();
        }
        if (maskSprite != null)
        {
            maskSprite.gameObject.SetActive(false);
        }

		bgTexture.mainTexture = YPData.bossCaptureScreen;
		// Sized to the full root so the captured screen covers the view.
		bgTexture.SetDimensions(uiRoot.manualWidth,uiRoot.manualHeight);
        // Loading runs asynchronously; StartAnimation only reveals the monster if this has
        // finished by then.
        StartCoroutine(_ShowLeaderMonster());
        _state = BattleResultState.Init;
        // The world map controller is pointed at the floor just played; the floorDic lookup throws
        // KeyNotFoundException if the current floor id is not in it.
        MenuSceneSingleton<WorldMapController>.GetInstance().currentZoneId = YPData.curFloorData.zoneId;
        MenuSceneSingleton<WorldMapController>.GetInstance().currentStageId = YPData.curFloorData.stageId;
        MenuSceneSingleton<WorldMapController>.GetInstance().currentFloorId = YPData.curFloorData.floorId;
        MenuSceneSingleton<WorldMapController>.GetInstance().selectFloorInfo = YPData.floors.floorDic [YPData.curFloorData.floorId];
		
		stageLabel.text = YPData.curFloorData.stageName;
		floorLabel.text = YPData.curFloorData.floorName;

        // Counters start at 0 and are counted up by the ShowCoinGain to ShowHighestChain states.
        coinGain.text = "0";
        expGain.text = "0";

        highestDmg.text = "0";

        highestChain.text = "0";

        buttonGroup.gameObject.SetActive(false);

        coinGainLabel.text = LM.Text("LABEL_RESULT_COINGAIN2", TranslationTable.MCSV);
        expGainLabel.text = LM.Text("LABEL_RESULT_EXPGAIN2", TranslationTable.MCSV);
        highestDmgLabel.text = LM.Text("LABEL_ACC_HIGHESTDAMAGE", TranslationTable.MCSV);
        highestComboLabel.text = LM.Text("LABEL_ACC_HIGHESTCOMBO", TranslationTable.MCSV);
        highestChainLabel.text = LM.Text("LABEL_ACC_HIGHESTCHAIN", TranslationTable.MCSV);

        rankMaxChainLabel.text = LM.Text("LABEL_RANK_MAXCHAIN", TranslationTable.MCSV);
        rankComboLabel.text = LM.Text("LABEL_RANK_COMBO", TranslationTable.MCSV);
        rankRoundLabel.text = LM.Text("LABEL_RANK_ROUND", TranslationTable.MCSV);
        rankTimeLabel.text = LM.Text("LABEL_RANK_TIME", TranslationTable.MCSV);
        rankDamageLabel.text = LM.Text("LABEL_RANK_DAMAGE", TranslationTable.MCSV);
        rankLabel.text = LM.Text("LABEL_RANK", TranslationTable.MCSV);
        scoreLabel.text = LM.Text("LABEL_RANK_SCORE", TranslationTable.MCSV);

        retryLabel.text = LM.Text("LABEL_RETRY_BATTLE", TranslationTable.MCSV);
        menuLabel.text = LM.Text("LABEL_RETURN_MAIN_MENU", TranslationTable.MCSV);

        finiteCycleFloorLabel.text = LM.Text("LABEL_FINITECYCLE_FLOOR", TranslationTable.MCSV);
        finiteCycleCompleteBonusLabel.text = LM.Text("LABEL_FINITECYCLE_COMPLETEBONUS", TranslationTable.MCSV);
        finiteCycleSpecialBonusLabel.text = LM.Text("LABEL_FINITECYCLE_SPECIALBONUS", TranslationTable.MCSV);
        finiteCycleTotalLabel.text = LM.Text("LABEL_FINITECYCLE_TOTAL", TranslationTable.MCSV);
        finiteCycleScoreLabel.text = LM.Text("LABEL_FINITECYCLE_SCORE", TranslationTable.MCSV);

        // Retry is turned off on floor 1 and on daily-limit stages; ContainsKey is checked first,
        // so a stage missing from zoneLevelDic leaves retry on.
        if(YPData.curFloorData.floorId == 1 || (YPData.floors.zoneLevelDic.ContainsKey(YPData.curFloorData.stageId) 
        && YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.DAILY_LIMIT))
        {
            retryButton.isEnabled = false;
        }

		float ratio;
		// Reads pre-battle exp, level and coin under these keys, passing the current user values
		// as the second argument; when the read values equal the current ones, _ShowLevelUp finds
		// no level difference.
		YPData.lastExp = MPlayerPrefs.LoadPref<int>("YPData.lastExp", YPData.userData.exp);
        YPData.lastNextLvExp = MPlayerPrefs.LoadPref<int>("YPData.lastNextLvExp", YPData.userData.nextLvExp);
		YPData.lastLv = MPlayerPrefs.LoadPref<int>("YPData.lastLv", YPData.userData.lv);
		YPData.lastCoin = MPlayerPrefs.LoadPref<int>("YPData.lastCoin", YPData.userData.gold);
        // Fraction of the current level already earned: with lastExp 1500, a level sumUpExp of
        // 1000 and nextLvExp 2000, ratio is 500 / 2000 = 0.25, shown as 25%.
        ratio = (float)(YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp) / (float)(UserLevelManager.levelDataDic[YPData.lastLv].nextLvExp);

		lvLabel.text = YPData.lastLv.ToString();
		expAmount.text = PublicString.ToCommaString(YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp) + "/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[YPData.lastLv].nextLvExp) + " Exp";
		expBar.fillAmount = ratio;
		expPercentage.text = (int)(ratio * 100) + "%";

        isStageClear = false;

        // 0 means the dim overlay is hidden; later stages compare against 0f to choose between
        // fading the overlay in, fading it out, or moving on directly.
        FadeInAlpha = 0f;
    }

    /// <summary>
    /// Loads the leader's prefab, places it for the current screen height and leaves it hidden and
    /// frozen until StartAnimation shows it.
    /// </summary>
    IEnumerator _ShowLeaderMonster()
    {
        // Team slot 0 is the leader; an empty slot 0 throws here.
        int leaderId = YPData.curTeamData[0].Card.monsterId;
        // Init Monster
        yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(leaderId, false, true));
        yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(leaderId, null));
        
		// Without a dictionary entry nothing is created and _leaderMonster stays null.
		if (ResourcesManager.GetInstance().monsterPrefabDic.ContainsKey(leaderId))
		{
			_leaderMonster = GameTools.AddChild(uiRoot.gameObject, ResourcesManager.GetInstance().monsterPrefabDic[leaderId], true);
			_leaderMonster.name = "leaderMonster";
			// Moved to the UI layer so the camera drawing this screen renders it.
			GameTools.SetLayerRecursively(_leaderMonster.transform, LayerMask.NameToLayer("UI"));
			MonsterPrefabData prefabData = _leaderMonster
	            .GetComponent<MonsterPrefabData>();
			
	        // Positions are tuned for a height of 1136: with a height of 960 the monster moves
	        // down (1136 - 960) / 4 = 44 units and is scaled by 960 / 1136, about 0.85.
	        _leaderMonster.transform.localPosition = prefabData.battleResultPos - GameTools.V3(0, (1136 - uiRoot.manualHeight) / 4f, 0);
	        _leaderMonster.transform.localScale = Vector3.one * prefabData.battleResultScaling * (float)uiRoot.manualHeight / 1136;
			
			// timeScale 0 freezes the skeleton animation, and its local offset and scale are reset
			// so only the prefab root's values apply.
			SkeletonAnimation monsterAni = prefabData.skeletonAnimation;
	        if (monsterAni != null)
	        {
	            monsterAni.transform.localScale = Vector3.one;
	            monsterAni.transform.localPosition = Vector3.zero;
	            monsterAni.timeScale = 0f;
	        }
			
			// Collider disabled so the monster cannot catch taps meant for the result screen.
			_leaderMonster.GetComponent<BoxCollider>().enabled = false;
			_leaderMonster.SetActive (false);
		}
    }

    /// <summary>
    /// Copies the server result into UI and fields: reward slots, highest stats, character exp
    /// setup, rank or finite-cycle scores and unlocked stages.
    /// </summary>
    public void LoadResult(FloorEndReturnData rtnData)
    {
        // Set collect results
        isStageClear = rtnData.isStageClear;
		_monNo = 0;
		// Each new card id is looked up in cardDic (missing ids throw); the button hides its
		// frames and element ball, shows a rarity sprite, and its collider is disabled so it
		// cannot be tapped.
		for (int i=0; i<resultRewardData.newCardIdList.Count; ++i)
		{
			Card card = YPData.userData.cardDic[resultRewardData.newCardIdList[i]];
			CardButtonData data = new CardButtonData(YPData.userData.cardDic[resultRewardData.newCardIdList[i]], false);
			data.card = card;
			data.type = CardButtonType.Monster;
            cardButton[i].Init(data, null, true, false, false);
            cardButton[i].frame.gameObject.SetActive(false);
			cardButton[i].bottomFrame.gameObject.SetActive(false);
			cardButton[i].frame.gameObject.SetActive(false);
			cardButton[i].elementBall.gameObject.SetActive(false);
            cardButton[i].monsterIcon.atlas = cardAtlas;
            cardButton[i].monsterIcon.spriteName = GameUtils.CardRarityChecker(card.monster.rarity);
            cardButton[i].gameObject.SetActive(true);
            cardButton[i].collider.enabled = false;
        }
        _monNo = resultRewardData.newCardIdList.Count;
		Debug.Log("CardlistCount: " + resultRewardData.newCardIdList.Count);
		// Items fill the slots right after the cards: with 2 new cards and 3 items, items go into
		// cardButton 2, 3 and 4.
		if (resultRewardData.itemIDList != null)
		{
			l2dItem = resultRewardData.itemIDList.ToArray();
			GameObject go = null;
			int index = _monNo;
			int j=0;
			for (int i = 0; i < l2dItem.Length; i++)
			{
				// The item container is cloned under the slot and the slot's own uiPart is hidden,
				// so only the item shows there.
				go = GameTools.AddChildRect(cardButton[index].gameObject, l2dBoxContainer.gameObject, true);
				cardButton[index].gameObject.SetActive(true);
				cardButton[index].uiPart.SetActive(false);
				L2DInvSmallItemContainer l2dItemContainer = go.GetComponent<L2DInvSmallItemContainer>();
				
                l2dItemContainer.SetFromUserItem(l2dItem[j], -1, true);
                l2dItemContainer.smallItemIcon.gameObject.SetActive(true);
				Collider collider = l2dItemContainer.GetComponent<Collider>();
				collider.enabled = false;
				index+=1;
				j+=1;
			}
		}
	
        // Highest stats are read now and counted up later by the stat states.
        _maxDamage = BattleStatController.GetHighestAttack();
        _maxCombo = BattleStatController.GetHighestCombo();
        _maxChain = BattleStatController.GetHighestMaxChain();
        // With character exp the bottom panel starts unscrolled, showing the character exp
        // section; without it, panel position -600 and clip offset 600 start it already scrolled
        // to the reward section. Scrolling stays off until _ShowButtons.
        if(rtnData.expAmount > 0)
        {
            _InitCharacterExp();
            _stageExp = rtnData.expAmount;
            _levelUpID = rtnData.lvUpCardId.ToList<int>();
            bottomPanel.transform.localPosition = GameTools.V3(0,0,0);
            bottomPanel.clipOffset = GameTools.V2(0,0);
            UIScrollView sv = bottomPanel.GetComponent<UIScrollView>();
            sv.enabled = false;
        }
        else
        {
            bottomPanel.transform.localPosition = GameTools.V3(-600,0,0);
            bottomPanel.clipOffset = GameTools.V2(600,0);
            UIScrollView sv = bottomPanel.GetComponent<UIScrollView>();
            sv.enabled = false;
        }

        // Finite-cycle stages take precedence over rank handling; zoneLevelDic is indexed directly
        // here, so a missing stage id throws.
        if(YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.FINITE_CYCLE)
        {
            // The reached wave is written and its label hidden; the wave count is kept in _floor.
            finiteCycleFloor.text = rtnData.endWave.ToString();
            finiteCycleFloor.gameObject.SetActive(false);
            _floor = rtnData.endWave;
            _floorScore = rtnData.waveScore;
            _completeBonusScore = rtnData.completedScore;
            _specialBonusScore = rtnData.bossScore;
            _finiteCycleScore = rtnData.eventScore;
        }
        // Check rank mission result
        else if((YPData.curFloorData.IsRank))
        {         
            rankMaxChain.text = rtnData.rankData.avgMaxComboChain.ToString();
            rankCombo.text = rtnData.rankData.avgCombo.ToString();
            rankRound.text = rtnData.rankData.turn.ToString();
            rankTime.text = rtnData.rankData.timeUsed.ToString();
            rankDamage.text = rtnData.rankData.maxDmg.ToString();
            _rank = rtnData.rankData.rank;
            _maxChainScore = rtnData.rankData.ccScore;
            _comboScore = rtnData.rankData.cbScore;
            _roundScore = rtnData.rankData.turnScore;
            _timeScore = rtnData.rankData.timeScore;
            _damageScore = rtnData.rankData.maxDmgScore;
            _rankScore = rtnData.rankData.score;
        }

        // Unlock stages
        if (rtnData.user.stageUnlocked != null && rtnData.user.stageUnlocked.Length > 0)
        {
            _isUnlockStage = true;
            _unlockStageArray = rtnData.user.stageUnlocked;
        }
        else
        {
            _isUnlockStage = false;
            _unlockStageArray = null;
        }
    }

    /// <summary>
    /// Alpha of the dim overlay sprite, tweened by name; 0.78 is the dim level used by every dialog
    /// stage.
    /// </summary>
    public float FadeInAlpha { get { return fadeIn.alpha; } set { fadeIn.alpha = value; } }

    /// <summary>
    /// Intro timing: wait, play the clear animation and sound, wait, shake the camera on a win,
    /// wait, reveal background, mask and leader a frame apart, wait again, then start the state
    /// chain with ShowCoinGain.
    /// </summary>
    public IEnumerator StartAnimation()
    {
        yield return CoroutineReturnHelper.shortWait0120;
        if(clearAnimator != null)
        {
            clearAnimator.gameObject.SetActive(true);
            clearAnimator.Play("BattleResult_Clear");

            AudioManager.GetInstance().PlaySfx (SFXUI.BattleResultClearWord);
        }
        yield return CoroutineReturnHelper.shortWait0015;
        if(YPData.gameState == GameState.WinBattle)
        {
            // Shakes the position of the OrthCamera object for 1 second, only on a won battle.
            Transform _cam = GameObject.Find("OrthCamera").transform;
            if(_cam != null)
            {
                Go.to(_cam, 1f, new GoTweenConfig().shake(Vector3.one * 0.05f, GoShakeType.Position, 1, false));
            }
        }
        yield return CoroutineReturnHelper.shortWait0045;
        AudioManager.GetInstance().PlaySfx (SFXUI.BattleResultClearEffect);

        if(bgTexture != null)
        {
            // SetParent keeps the world position by default, so the texture stays where it is
            // while it becomes a child of the mask.
            bgTexture.transform.SetParent(mask);
        }
        if(goBg != null)
        {
            goBg.SetActive(true);
        }
        yield return null;
        
        if (maskSprite != null)
        {
            maskSprite.gameObject.SetActive(true);
        }

        if(mask != null)
        {
			// Turning the mask off and back on makes its components run their disable and enable
			// handlers again after the reparent.
			mask.gameObject.SetActive(false);
            mask.gameObject.SetActive(true);
        }
        yield return null;
		
		if (_leaderMonster != null)
		{
			_leaderMonster.SetActive (true);
		}
        yield return CoroutineReturnHelper.shortWait0100;
        ChangeState(BattleResultState.ShowCoinGain);

		
    }

    /// <summary>
    /// Stores the new state first and then dispatches; stages often call ChangeState again from
    /// inside this call or from tween and dialog callbacks, and Skip relies on _state already
    /// naming the running stage.
    /// </summary>
    public void ChangeState(BattleResultState state)
    {
        _state = state;
        switch (state)
        {
            case BattleResultState.ShowCoinGain:
                _ShowCoinGain();
                break;

            case BattleResultState.ShowExpGain:
                _ShowExpGain();
                break;

            case BattleResultState.ShowHighestDmg:
                _ShowHighestDmg();
                break;

            case BattleResultState.ShowHighestCombo:
                _ShowHighestCombo();
                break;

            case BattleResultState.ShowHighestChain:
                _ShowHighestChain();
                break;

            case BattleResultState.ShowCharacterLevelUp:
                // The character exp stage starts its coroutine through _KillCardGroup.
                _KillCardGroup();
                break;

            case BattleResultState.ShowLevelUp:
                StartCoroutine(_ShowLevelUp());
                break;

            case BattleResultState.ShowLevelUpAnimation:
                _ShowLevelUpAnimation();
                break;

            case BattleResultState.ShowStageCompleteAnimation:
                _ShowStageCompleteAnimation();
                break;

            // Rewards exist when there are new monster cards or items; with only items the
            // new-card dialog is not shown and the flow routes straight on.
            case BattleResultState.ShowCard:
                if (_monNo > 0 || l2dItem.Length > 0)
                {
                    if(_stageExp > 0)
                    {
                        // With character exp shown, the panel moves left by 600 while its clip
                        // offset moves right by 600 over 0.5 seconds, scrolling the content from
                        // the exp section to the reward section.
                        Go.to(bottomPanel.transform,0.5f,new GoTweenConfig().localPosition(GameTools.V3(-600,0,0)).setEaseType(GoEaseType.QuintOut));
                        Go.to(this,0.5f,new GoTweenConfig().vector2Prop("CardOffset",GameTools.V2(600,0)).setEaseType(GoEaseType.QuintOut));
                    }
					if(_monNo > 0)
	                {
                        // The dialog waits 0.7 seconds when the 0.5-second scroll runs, so it
                        // opens after the scroll ends, and 0.1 seconds otherwise.
                        float delay = _stageExp > 0 ? .7f : .1f;
	                    GameTools.DoAction(() =>
	                    {
                            // The new-card dialog gets the card slots, their backs and the card
                            // count; its callback closes it and routes on through _ShowCards.
                            DialogManager.GetInstance().ShowNewCardDialogSP(cardButton.ToList(), goBack.ToList(), _monNo, GameTools.CreateCallback(()=> {
                                StartCoroutine(_ShowCards());
                            }));
	                    }, delay);
	                }
	                else if(YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.FINITE_CYCLE)
	                {
	                    ChangeState(BattleResultState.ShowFiniteCycle);
	                }
	                else if(YPData.curFloorData.IsRank)
	                {
	                    ChangeState(BattleResultState.ShowRank);
	                }
					else
					{
						ChangeState(BattleResultState.ShowMissionComplete);
					}
                }
				else if(YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.FINITE_CYCLE)
				{
					ChangeState(BattleResultState.ShowFiniteCycle);
				}
				else if(YPData.curFloorData.IsRank)
				{
					ChangeState(BattleResultState.ShowRank);
				}
				else
				{
					ChangeState(BattleResultState.ShowMissionComplete);
				}
                break;

            case BattleResultState.ShowRank:
                StartCoroutine(_ShowRank());
                break;

            case BattleResultState.ShowFiniteCycle:
                StartCoroutine(_ShowFiniteCycle());
                break;
			
			case BattleResultState.ShowMissionComplete:
				_ShowMissionComplete();
                break;

            case BattleResultState.ShowUnlockStage:
                _ShowUnlockStageAnimation();
                break;

            case BattleResultState.AddFriend:
                _AddFriend();
                break;

            case BattleResultState.ShowButton:
                _ShowButtons();
                break;

            default:
                break;
        }
    }

    #region Coin Gain

    /// <summary>
    /// Counts the coin reward up from 0 and advances to ShowExpGain when done.
    /// </summary>
    private void _ShowCoinGain()
    {
        // Resetting to 0 makes the count start from zero; the sound plays only when the reward is
        // non-zero.
        CoinGain = 0;
        if (CoinGain != resultRewardData.coin)
        {
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        }
       // 0.4-second count after a 0.25-second delay; on completion Skip still sees ShowCoinGain
       // and calls _SkipCoinGain, so the natural end and a tap on skip take the same path.
       _valueTween = Go.to(this, 0.4f, new GoTweenConfig().intProp("CoinGain", resultRewardData.coin).setDelay(0.25f));
       _valueTween.setOnUpdateHandler(c => 
       { 
           coinGain.text = PublicString.ToCommaString(CoinGain); 
       });
       _valueTween.setOnCompleteHandler(c => {Skip();});
    }

    /// <summary>
    /// Stops the count, writes the exact reward and moves to ShowExpGain.
    /// </summary>
    private void _SkipCoinGain()
    {
        if(_valueTween != null)_valueTween.destroy();
        CoinGain = resultRewardData.coin;
        coinGain.text = PublicString.ToCommaString(CoinGain);
        ChangeState(BattleResultState.ShowExpGain);
    }

    #endregion

    #region Exp Gain

    /// <summary>
    /// Same count pattern for the exp reward, ending in _SkipExpGain.
    /// </summary>
    private void _ShowExpGain()
    {
        ExpGain = 0;
        if (ExpGain != resultRewardData.exp)
        {
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        }
        _valueTween = Go.to(this, 0.4f, new GoTweenConfig().intProp("ExpGain", resultRewardData.exp).setDelay(0.25f));
        _valueTween.setOnUpdateHandler(c => 
        { 
            expGain.text = PublicString.ToCommaString(ExpGain); 
        });
        _valueTween.setOnCompleteHandler(c => {Skip();});
    }

    /// <summary>
    /// Writes the exact exp reward and moves to ShowHighestDmg.
    /// </summary>
    private void _SkipExpGain()
    {
        if(_valueTween != null)_valueTween.destroy();
        ExpGain = resultRewardData.exp;
        expGain.text = PublicString.ToCommaString(ExpGain);
        ChangeState(BattleResultState.ShowHighestDmg);
    }

    #endregion

    #region Highest Damage

    /// <summary>
    /// Counts up the highest attack read in LoadResult.
    /// </summary>
    private void _ShowHighestDmg()
    {
        HighestDamage = 0;
        if (HighestDamage != _maxDamage)
        {
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        }
        _valueTween = Go.to(this, 0.4f, new GoTweenConfig().intProp("HighestDamage", _maxDamage).setDelay(0.25f));
        _valueTween.setOnUpdateHandler(c => {highestDmg.text = PublicString.ToCommaString(HighestDamage);});
        _valueTween.setOnCompleteHandler(c => {Skip();});
    }

    /// <summary>
    /// Writes the exact highest damage and moves to ShowHighestCombo.
    /// </summary>
    private void _SkipHighestDmg()
    {
        if(_valueTween != null)_valueTween.destroy();
        HighestDamage = _maxDamage;
        highestDmg.text = PublicString.ToCommaString(HighestDamage);
        ChangeState(BattleResultState.ShowHighestCombo);
    }

    #endregion

    #region Highest Combo

    /// <summary>
    /// Counts up the highest combo read in LoadResult.
    /// </summary>
    private void _ShowHighestCombo()
    {
        HighestCombo = 0;
        if (HighestCombo != _maxCombo)
        {
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        }
        _valueTween = Go.to(this, 0.4f, new GoTweenConfig().intProp("HighestCombo", _maxCombo).setDelay(0.25f));
        _valueTween.setOnUpdateHandler(c => 
        { 
            highestCombo.text = PublicString.ToCommaString(HighestCombo); 
        });
        _valueTween.setOnCompleteHandler(c => {Skip();});
    }

    /// <summary>
    /// Writes the exact highest combo and moves to ShowHighestChain.
    /// </summary>
    private void _SkipHighestCombo()
    {
        if(_valueTween != null)_valueTween.destroy();
        HighestCombo = _maxCombo;
        highestCombo.text = PublicString.ToCommaString(HighestCombo);
        ChangeState(BattleResultState.ShowHighestChain);
    }

    #endregion

    #region Highest Chain

    /// <summary>
    /// Counts up the highest chain read in LoadResult.
    /// </summary>
    private void _ShowHighestChain()
    {
        HighestChain = 0;
        if (HighestChain != _maxChain)
        {
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        }
        _valueTween = Go.to(this, 0.4f, new GoTweenConfig().intProp("HighestChain", _maxChain).setDelay(0.25f));
        _valueTween.setOnUpdateHandler(c => 
        { 
            highestChain.text = PublicString.ToCommaString(HighestChain); 
        });
        _valueTween.setOnCompleteHandler(c => {Skip();});
    }

    /// <summary>
    /// After the last counter the flow goes to the player level bar (ShowLevelUp).
    /// </summary>
    private void _SkipHighestChain()
    {
        if(_valueTween != null)_valueTween.destroy();
        HighestChain = _maxChain;
        highestChain.text = PublicString.ToCommaString(HighestChain);
        ChangeState(BattleResultState.ShowLevelUp);
    }

    #endregion
    
    private void _KillCardGroup()
    {
        StartCoroutine(_StartCharLevelUpAnimation());
    }

    /// <summary>
    /// Fades the character group in over 0.3 seconds, then starts a bar animation for each team
    /// slot; whichever slot is treated as last moves the flow to ShowCard.
    /// </summary>
    private IEnumerator _StartCharLevelUpAnimation()
    {
        yield return CoroutineReturnHelper.shortWait0010;
        TweenAlpha startCharLevelUp = TweenAlpha.Begin(characterLvUpGroup.gameObject , 0.3f , 1);
        EventDelegate.Set(startCharLevelUp.onFinished , delegate{
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            for (int i = 0; i < 5; i++)
            {
                Card tempCard = new Card();
                if(YPData.curTeamData.ContainsKey(i))
                {
                    tempCard = YPData.curTeamData[i].Card;
                    // The slot treated as last is the one where i + 1 equals Count - 1, that is i
                    // == Count - 2: with 5 team entries it is slot 3.
                    bool isLastCount = i + 1 == YPData.curTeamData.Count - 1 ? true : false;
                    if (tempCard.level != tempCard.maxLevel)
                    {
                        // Ratio and label come from the card in YPData.userData.cardDic, while the
                        // start width was set from the team card in _InitCharacterExp. With
                        // nextLvExpSumUp 300 and nextLvExp 120 the target is 180 / 300 = 0.6 and
                        // the label reads 180/300.
                        if (_levelUpID.Contains(tempCard.cardId))
                        {
                            StartCoroutine(_ShowExpAnimation(
                                expBars[i], charExpLabels[i], charLvLabels[i], true, 
                                (float)(YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp - YPData.userData.cardDic[tempCard.cardId].nextLvExp) / (float)YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp, 
                                (YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp - YPData.userData.cardDic[tempCard.cardId].nextLvExp).ToString() + "/" + YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp.ToString(),
                                YPData.userData.cardDic[tempCard.cardId].level.ToString(), isLastCount));
                        }
                        else if (YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp != 0)
                        {
                            StartCoroutine(_ShowExpAnimation(
                                expBars[i], charExpLabels[i], charLvLabels[i], false,
                                (float)(YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp - YPData.userData.cardDic[tempCard.cardId].nextLvExp) / (float)YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp, 
                                (YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp - YPData.userData.cardDic[tempCard.cardId].nextLvExp).ToString() + "/" + YPData.userData.cardDic[tempCard.cardId].nextLvExpSumUp.ToString(),
                                YPData.userData.cardDic[tempCard.cardId].level.ToString(), isLastCount));
                        }
                        else if (i + 1 == YPData.curTeamData.Count - 1)
                        {
                            GameTools.DoAction(() =>
                            {
                                ChangeState(BattleResultState.ShowCard);
                            }, 1f);
                        }
                    }
                    else if (i + 1 == YPData.curTeamData.Count - 1)
                    {
                        GameTools.DoAction(() =>
                        {
                            ChangeState(BattleResultState.ShowCard);
                        }, 1f);
                    }
                }
                else if (i + 1 == YPData.curTeamData.Count - 1)
                {
                    GameTools.DoAction(() =>
                    {
                        ChangeState(BattleResultState.ShowCard);
                    }, 1f);
                }
            }
        });
    }

    // isLevelUp is for whether the exp is clear and need to be level up
    // targetRatio is for current exp animation ratio target
    // endResult is for the ending result (e.g. exp 999/1000) in level up condition
    // endLevel is for the level after level up
    private IEnumerator _ShowExpAnimation(UISprite targetExpBar, UILabel targetExpLabel, UILabel targetCharLvLabel, bool isLevelUp = false, float targetRatio = 0,
        string endResult = "", string endLevel = "", bool lastCount = false)
    {
        // Start ratio comes from the bar's current width over the full width of 93: a width of 46
        // gives about 0.49.
        float currentRatio = targetExpBar.width / 93f;
        if(!isLevelUp)
        {         
            // The ratio grows by frame time, so the bar moves one full width per second: from 0.49
            // to 0.8 takes about 0.3 seconds.
            while(currentRatio < targetRatio)
            {
                currentRatio += Time.deltaTime;
                targetExpBar.width = (int)(93 * currentRatio);
                yield return null;
            }
            targetExpBar.width += 3;
            targetExpLabel.text = endResult;
        }
        else
        {
            // On a level-up the bar first fills completely before restarting.
            while(currentRatio < 1)
            {
                currentRatio += Time.deltaTime;
                targetExpBar.width = (int)(93 * currentRatio);
                yield return null;
            }

            targetExpBar.width += 3;
            // A copy of the level-up wording is placed under this character's level label, fades
            // to 0 and moves to (0, 35, 0) over 0.6 seconds, and is destroyed when the fade ends.
            GameObject levelUpWordingClone = GameTools.AddChild(targetCharLvLabel.gameObject , levelUpWording.gameObject, true);
            levelUpWordingClone.GetComponent<UISprite>().alpha = 1;
            levelUpWordingClone.SetActive(true);
            TweenAlpha alphaTween = TweenAlpha.Begin(levelUpWordingClone.gameObject , 0.6f , 0);
            EventDelegate.Set(alphaTween.onFinished, delegate{
                Destroy(levelUpWordingClone);
            });
            TweenPosition positionTween = TweenPosition.Begin(levelUpWordingClone.gameObject , 0.6f , GameTools.V3(0 , 35 , 0));
            targetExpLabel.text = endResult;
            targetCharLvLabel.text = "Lv. " + endLevel;
            yield return CoroutineReturnHelper.shortWait0010;
            AudioManager.GetInstance().PlaySfx (SFXUI.levelup_clear);

            // After levelling the bar restarts from 0 and fills to the new level's ratio.
            currentRatio = 0;
            targetExpBar.width = 0;
            while(currentRatio < targetRatio)
            {
                currentRatio += Time.deltaTime;
                targetExpBar.width = (int)(93 * currentRatio);
                yield return null;
            }
            targetExpBar.width += 3;
        }
        yield return CoroutineReturnHelper.shortWait0020;
        // Only the coroutine given lastCount moves on, so one slot starts ShowCard.
        if(lastCount) ChangeState(BattleResultState.ShowCard);
    }

    private IEnumerator _SkipCharLevelUpAnimation()
    {
        yield return null;
    }

    /// <summary>
    /// Chooses between a multi-level bar run and a single fill within the same level.
    /// </summary>
    private IEnumerator _ShowLevelUp()
    {
        yield return CoroutineReturnHelper.shortWait0025;
        // Level change since the saved pre-battle level; 0 or less means only the final fill
        // plays.
        int betweenLv = YPData.userData.lv - YPData.lastLv;
        _tempExp2 = 0;
        if (betweenLv > 0)
        {
            StartCoroutine(StartLevelUpAnimation(YPData.lastLv, YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp, YPData.userData.lv));
        }
        else
        {
            _remainExp2 = resultRewardData.exp;
            StartCoroutine(StartFinalLevelUpAnimation(YPData.lastLv, YPData.lastExp - UserLevelManager.levelDataDic[YPData.lastLv].sumUpExp));
        }
    }
    
    /// <summary>
    /// Wraps expBar.fillAmount as a float property.
    /// </summary>
    public float ExpBar { get{ return expBar.fillAmount;} set{ expBar.fillAmount = value;}}

    /// <summary>
    /// Fills the player bar for one level, plays the level-up effects, then calls itself for the
    /// next level until one level below endLv, where it hands over to StartFinalLevelUpAnimation.
    /// </summary>
    public IEnumerator StartLevelUpAnimation(int startLv, int startExp, int endLv)
    {
        bool isLasLv = false;
        // From lastLv 5 to level 7: level 5 runs here and recurses, level 6 is the last level and
        // hands level 7 to the final fill.
        if(startLv == endLv-1)
        {
            isLasLv = true;
        }
        // Starts from the fraction already earned, so a bar at 0.3 reaches 1 in about 0.7 seconds.
        float deltaTime = (float)startExp / (float)UserLevelManager.levelDataDic[startLv].nextLvExp;
        if (deltaTime < 1)
        {
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        }
        while (deltaTime < 1)
        {
            deltaTime += Time.deltaTime;
            float ratio = GameMaths.EaseOutCubic(0,1,deltaTime);
            // The eased value is clamped to 1 so the bar and percentage do not overshoot.
            if (ratio > 1) ratio = 1f;
            expBar.fillAmount = ratio;
            int exp = (int)(UserLevelManager.levelDataDic[startLv].nextLvExp * ratio);
            _tempExp = (int)(GameMaths.Linear(UserLevelManager.levelDataDic[startLv].sumUpExp, UserLevelManager.levelDataDic[startLv].nextLvExpSumUp, deltaTime / 1f)) - (startExp + UserLevelManager.levelDataDic[startLv].sumUpExp) + _tempExp2;
            expPercentage.text = (int)(ratio * 100) + "%";
            expAmount.text = PublicString.ToCommaString(exp) + "/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[startLv].nextLvExp) + " Exp";
            MenuSceneSingleton<MenuMainController>.GetInstance().SetExpBar(ratio);
            // The bar-clear effect and animation turn on the frame the bar is full and are turned
            // off after the level label punch.
            if(expBar.fillAmount == 1)
            {
				goLevelupEffectBar.SetActive(true);
                levelupAnimate.gameObject.SetActive(true);
				levelupAnimate.Play("UI_part5_levelup_exp_bar_clear");	
            }
            yield return null;
        }
        // The running total is carried into the next call through _tempExp2.
        _tempExp2 = _tempExp;
        _remainExp2 = _remainExp - _tempExp;
        expBar.fillAmount = 0;
        // The label moves to the next level and the bar and text reset to 0 for it; levelDataDic
        // must hold an entry for startLv + 1.
        lvLabel.text = (startLv + 1).ToString();
        expPercentage.text = "0%";
        expAmount.text = "0/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[startLv + 1].nextLvExp) + " Exp";
        
        // The level label grows to 1.3 times its size and returns over 0.1 seconds each.
        GoTweenChain chain = new GoTweenChain();
        chain.append(Go.to(lvLabel.transform, 0.1f, new GoTweenConfig().scale(lvLabel.transform.localScale * 1.3f).setEaseType(GoEaseType.CubicIn)))
         .append(Go.to(lvLabel.transform, 0.1f, new GoTweenConfig().scale(lvLabel.transform.localScale).setEaseType(GoEaseType.CubicIn)));
        chain.play();
        AudioManager.GetInstance().PlaySfx (SFXUI.levelup_clear);
        goLevelupEffectBall.SetActive(true);
        yield return CoroutineReturnHelper.shortWait0100;
		goLevelupEffectBar.SetActive(false);
		goLevelupEffectBall.SetActive(false);
		levelupAnimate.Stop();
		levelupAnimate.gameObject.SetActive(false);

        // Each further level starts from 0 exp.
        if(!isLasLv)
        {          
            StartCoroutine(StartLevelUpAnimation(startLv + 1, 0,endLv));
        }
        else
        {
			StartCoroutine(StartFinalLevelUpAnimation(startLv + 1, 0));
        }
    }
    
    /// <summary>
    /// Fills the bar within the level the player ends on, then updates the menu's user data and
    /// calls Skip, which lands in _SkipLevelUp because _state is still ShowLevelUp.
    /// </summary>
    public IEnumerator StartFinalLevelUpAnimation(int lv, int startExp)
    {    
        int targetExp = startExp + _remainExp2;
        float targetPer = 0;
        targetPer = YPData.userData.expPercentage;
        targetPer = (float)targetExp / (float)UserLevelManager.levelDataDic[lv].nextLvExp;
        // The value in effect is the share of the current user exp earned inside level lv, with
        // lv's nextLvExp as the whole bar.
        targetPer = (float)(YPData.userData.exp - UserLevelManager.levelDataDic[lv].sumUpExp) / (float)UserLevelManager.levelDataDic[lv].nextLvExp;

        // Starts at the pre-battle fraction, or 0 after a level-up.
        float deltaTime = (float)startExp / (float)UserLevelManager.levelDataDic[lv].nextLvExp;// = target expbar ratio

        if (deltaTime < targetPer)
        {
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        }
        while (deltaTime < targetPer)
        {
            // Fills linearly at one full bar per second, clamped at the target.
            deltaTime += Time.deltaTime;
            float ratio = (float)(deltaTime);
            if (ratio > targetPer) ratio = targetPer;
            expBar.fillAmount = ratio;
            int exp = (int)(UserLevelManager.levelDataDic[lv].nextLvExp * ratio);
            _tempExp = exp + _tempExp2;
            // Only when the clamp reached the target does the text switch to the exact exp above
            // UserLevelManager.userLevel.sumUpExp.
            if(ratio == targetPer)
            {
                _tempExp = _remainExp;
                exp = YPData.userData.exp - UserLevelManager.userLevel.sumUpExp;
            }
            expPercentage.text = (int)(ratio * 100) + "%";
            lvLabel.text = lv.ToString();
            expAmount.text = PublicString.ToCommaString(exp) + "/" + PublicString.ToCommaString(UserLevelManager.levelDataDic[lv].nextLvExp) + " Exp";
            yield return null;
        }

        MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
        yield return CoroutineReturnHelper.shortWait0050;
        Skip();
    }

    /// <summary>
    /// Writes the final level, exp text and percentage straight from user data and moves to
    /// ShowLevelUpAnimation. StopAllCoroutines also stops the leader load if that is still running.
    /// </summary>
    private void _SkipLevelUp()
    {
        StopAllCoroutines();

        int startexp;
        // Exp shown within the level is total exp minus the previous level's nextLvExpSumUp: with
        // 5600 exp and 5000 there, the text reads 600. Level 1 has no previous entry, so 0 is
        // used.
        if (UserLevelManager.levelDataDic.ContainsKey(YPData.userData.lv -1))
        {
            startexp = UserLevelManager.levelDataDic[YPData.userData.lv -1].nextLvExpSumUp;
        }
        else
        {
            startexp = 0;
        }
        int nextlevelexp;
        if (UserLevelManager.levelDataDic.ContainsKey(YPData.userData.lv))
        {
            nextlevelexp = UserLevelManager.levelDataDic[YPData.userData.lv].nextLvExp;
        }
        else
        {
            nextlevelexp = 0;
        }
        lvLabel.text = YPData.userData.lv.ToString();
        expAmount.text = PublicString.ToCommaString(YPData.userData.exp - startexp) + "/" + PublicString.ToCommaString(nextlevelexp) + " Exp";
        expBar.fillAmount = YPData.userData.expPercentage;
        expPercentage.text = ((int)(YPData.userData.expPercentage * 100)).ToString() + "%";
        MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
        ChangeState(BattleResultState.ShowLevelUpAnimation);
    }

    /// <summary>
    /// Shows the player level-up dialog only when the level changed, dimming the screen first if it
    /// is not dimmed yet; otherwise goes to ShowStageCompleteAnimation.
    /// </summary>
    private void _ShowLevelUpAnimation()
    {
        if (YPData.lastLv != YPData.userData.lv)
        {
            if(FadeInAlpha == 0f)
            {
                Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0.78f).setEaseType(GoEaseType.CubicOut))
                .setOnCompleteHandler(c => {_ShowLevelUpAnimationDialog();});
            }
            else
            {
                _ShowLevelUpAnimationDialog();
            }
        }
        else
        {
            ChangeState(BattleResultState.ShowStageCompleteAnimation);
        }
    }

    private void _ShowLevelUpAnimationDialog()
    {
        // Both buttons initialise push notifications and continue to ShowStageCompleteAnimation;
        // the first also shares the level-up through the Facebook share location and closes the
        // dialog.
        DialogManager.GetInstance().ShowCharacterLevelUpDialog(
            LM.Text("LABEL_PLAYER_LEVELUP_TITLE", TranslationTable.MCSV),
            string.Format(LM.Text("LABEL_PLAYER_LEVELUP_CONTENT", TranslationTable.MCSV),YPData.userData.lv),
            new SimpleCallback(()=>
            {
                ShareManager.GetInstance().ShareUserLevelUp(ShareLocation.FacebookSDK);
                DialogManager.GetInstance().CloseDialog();
                PushNotificationController.GetInstance().TryInit();
                ChangeState(BattleResultState.ShowStageCompleteAnimation);
            }),
			new SimpleCallback(()=>
            {
                PushNotificationController.GetInstance().TryInit();
                ChangeState(BattleResultState.ShowStageCompleteAnimation);
            })
        );
    }

    /// <summary>
    /// A cleared stage gets the stage-complete dialog, after which the flow goes to ShowCard.
    /// Otherwise the overlay is faded out if present, and the flow goes to ShowCharacterLevelUp
    /// when character exp was earned, or to ShowCard when it was not.
    /// </summary>
    private void _ShowStageCompleteAnimation()
    {
        if (isStageClear)
        {
            if(FadeInAlpha == 0f)
            {
                Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0.78f).setEaseType(GoEaseType.CubicOut))
                .setOnCompleteHandler(c => {_ShowStageCompleteAnimationDialog();});
            }
            else
            {
                _ShowStageCompleteAnimationDialog();
            }
        }
        else
        {
            if(FadeInAlpha == 0f)
            {
                if(_stageExp > 0)
                {
                   ChangeState(BattleResultState.ShowCharacterLevelUp); 
                }
                else
                {
                    ChangeState(BattleResultState.ShowCard);
                }
            	
            }
            else
            {
                Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0f).setEaseType(GoEaseType.CubicOut))
                .setOnCompleteHandler(c => {if(_stageExp > 0)
				{                   
                    ChangeState(BattleResultState.ShowCharacterLevelUp); 
				}
                else
                {
                    ChangeState(BattleResultState.ShowCard);
                }});
            }
        }
    }

    private void _ShowStageCompleteAnimationDialog()
    {
        // Stage name is formatted into the content text together with the number 1.
        DialogManager.GetInstance().ShowStageCompleteDialog(
             LM.Text("LABEL_STAGE_COMPLETE_TITLE", TranslationTable.MCSV), 
             string.Format(LM.Text("LABEL_STAGE_COMPLETE_CONTENT", TranslationTable.MCSV), YPData.curFloorData.stageName , 1),
		     new SimpleCallback(()=>{ 
                             
                     
                 // Share button: captures the screen and picks a share type by stage; without a
                 // capture it only fades the overlay and moves to ShowCard.
                 StartCoroutine(CaptureStageComplete(texture2D =>
                 {
                     if(texture2D == null)
                     {
                         if (FadeInAlpha == 0f)
                        {
                            ChangeState(BattleResultState.ShowCard);
                        }
                        else
                        {
                            Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0f).setEaseType(GoEaseType.CubicOut))
                            .setOnCompleteHandler(c => {ChangeState(BattleResultState.ShowCard);});
                        }
                        return;
                     }
 
                      // Finite-cycle stages, challenge stages finished with zero game-overs, and
                      // all other stages each use their own share call.
                      if (YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.FINITE_CYCLE)
                    {
                        ShareManager.GetInstance().ShareFiniteCycle(texture2D, ShareLocation.FacebookSDK);
                    }
					else if (YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.CHALLENGE && BattleStatController.GetTotalGameOverTimes() == 0)
                    {
						ShareManager.GetInstance().ShareZeroDiamondChallengeFloorComplete(texture2D, ShareLocation.FacebookSDK);
                    }
                    else
                    {
                        ShareManager.GetInstance().ShareStageComplete(texture2D, ShareLocation.FacebookSDK);
                    }
                    DialogManager.GetInstance().CloseDialog();
                    ChangeState(BattleResultState.ShowCard);
                 }));
				}), 
				new SimpleCallback(()=>{
                     
                     // Close button: fades the overlay out if shown, then moves to ShowCard.
                     if (FadeInAlpha == 0f)
                    {
                        ChangeState(BattleResultState.ShowCard);
                    }
                    else
                    {
                        Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0f).setEaseType(GoEaseType.CubicOut))
                        .setOnCompleteHandler(c => 
                        {
                            ChangeState(BattleResultState.ShowCard);
                        });
                    } 
				})
		);
    }

    /// <summary>
    /// Hides the open stage-complete dialog and the overlay, then waits up to about 1 second for a
    /// screenshot; the callback receives the texture or null. A null callback ends it at once.
    /// </summary>
    private IEnumerator CaptureStageComplete(Action<Texture2D> callback)
    {
        if(callback == null)
        {
            yield break;
        }
        float captureTimeout = 1f;
        Texture2D data = null;
        StageCompleteDialog currentDialog = DialogManager.GetInstance().GetCurrentDialog<StageCompleteDialog>();
        if(currentDialog == null)
        {
            callback.Invoke(null);
            yield break;
        }
        // The dialog and overlay are hidden and a frame passes, so the capture shows the result
        // screen itself.
        currentDialog.gameObject.SetActive(false);
        FadeInAlpha = 0f;
        yield return null;
        
        ShareManager.GetInstance().CaptureCurrentScreen((texture2D =>
        {
            data = texture2D;
        }));

        // Polls once per frame; setting the timeout to -1 ends the loop as soon as data arrives.
        while(captureTimeout >= 0)
        {
            if(data != null)
            {
                captureTimeout = -1;
            }
            else
            {
                yield return null;
                captureTimeout -= Time.deltaTime;
            }
        }
        callback.Invoke(data);
    }

    /// <summary>
    /// Wraps cardGroup.alpha as a float property.
    /// </summary>
    public float CardGroupAlpha { get { return cardGroup.alpha; } set { cardGroup.alpha = value; } }

    /// <summary>
    /// Callback of the new-card dialog: closes it, waits a frame, and routes to finite cycle, rank
    /// or missions in that priority.
    /// </summary>
    private IEnumerator _ShowCards()
    {
		DialogManager.GetInstance().CloseDialog();
		Debug.Log ("Finished PlayCard");
        yield return null;
        if(YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.FINITE_CYCLE)
        {
            ChangeState(BattleResultState.ShowFiniteCycle);
        }
        else if(YPData.curFloorData.IsRank)
        {
            ChangeState(BattleResultState.ShowRank);
        }
		else
		{
			ChangeState(BattleResultState.ShowMissionComplete);
		}
    }

    /// <summary>
    /// Same routing as _ShowCards without closing a dialog.
    /// </summary>
    private void _SkipCards()
    {
        if(YPData.floors.zoneLevelDic[YPData.curFloorData.stageId].stageType == StageType.FINITE_CYCLE)
        {
            ChangeState(BattleResultState.ShowFiniteCycle);
        }
        else if(YPData.curFloorData.IsRank)
        {
            ChangeState(BattleResultState.ShowRank);
        }
		else
		{
			ChangeState(BattleResultState.ShowMissionComplete);
		}
    }

    /// <summary>
    /// Fills the five character slots before the exp animation: icon, level label, and a bar
    /// showing exp already earned inside the current level.
    /// </summary>
    private void _InitCharacterExp()
    {
        for (int i = 0; i < 5; i++)
        {
            Card tempCard = new Card();
            if(YPData.curTeamData.ContainsKey(i))
            {
                tempCard = YPData.curTeamData[i].Card;
                CardButtonData data = new CardButtonData(YPData.curTeamData[i].Card, false);
                data.card = tempCard;
                data.type = CardButtonType.Monster;
                charIcons[i].gameObject.SetActive(true);
                charIcons[i].Init(data , null , true, false, false);
                charIcons[i].gameObject.SetActive(true);
                charIcons[i].collider.enabled = false;
                charBkIcons[i].gameObject.SetActive(false);
                charLvLabels[i].text = "Lv. " + tempCard.level;

                // Max-level cards show a full bar and a label of nextLvExpSumUp over itself.
                if(tempCard.level == tempCard.maxLevel) 
                {
                    expBars[i].gameObject.SetActive(true);
                    expBars[i].width = 93;
                    charExpLabels[i].text = tempCard.nextLvExpSumUp + "/" + tempCard.nextLvExpSumUp;
                }
                else if(tempCard.exp != 0 || (tempCard.exp == 0 && tempCard.level != tempCard.maxLevel))
                {
                    expBars[i].gameObject.SetActive(true);
                    // Width is the earned share of the level: nextLvExpSumUp 200 and nextLvExp 50
                    // give 150 / 200, so 93 * 0.75 rounds down to 69; a zero sum shows a full bar.
                    if(tempCard.nextLvExpSumUp != 0)
                        expBars[i].width = (int)(93 * ((float)(tempCard.nextLvExpSumUp - tempCard.nextLvExp) / (float)tempCard.nextLvExpSumUp));
                    else
                        expBars[i].width = 93;
                    charExpLabels[i].text = (tempCard.nextLvExpSumUp - tempCard.nextLvExp) + "/" + tempCard.nextLvExpSumUp;
                }
                else
                {
                    expBars[i].gameObject.SetActive(false);
                    charExpLabels[i].text = 0 + "/" + tempCard.nextLvExpSumUp;
                }
            }
            else
            {
                // Empty slots show the background icon and hide the icon, both labels and the exp
                // label's parent.
                charBkIcons[i].gameObject.SetActive(true);
                charIcons[i].gameObject.SetActive(false);
                charLvLabels[i].gameObject.SetActive(false);
                charExpLabels[i].gameObject.SetActive(false);
                charExpLabels[i].parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Wraps collectGroup.alpha as a float property.
    /// </summary>
    public float CollectGroupAlpha { get { return collectGroup.alpha; } set { collectGroup.alpha = value; } }

    /// <summary>
    /// Wraps rankPanel.alpha as a float property.
    /// </summary>
    public float RankAlpha { get { return rankPanel.alpha; } set { rankPanel.alpha = value; } }

    /// <summary>
    /// Tweened against the panel position so the rank content scrolls while the clip stays put.
    /// </summary>
    public Vector2 RankOffset { get { return rankPanel.clipOffset; } set { rankPanel.clipOffset = value; } }

    /// <summary>
    /// Clip offset tweened in the ShowCard state alongside the bottom panel position.
    /// </summary>
    public Vector2 CardOffset { get { return bottomPanel.clipOffset; } set { bottomPanel.clipOffset = value; } }

    /// <summary>
    /// Swaps the stat counters for the rank panel, counts each non-zero sub-score in turn, slides
    /// the panel by 500, counts the total, pops in the rank letter and moves to
    /// ShowMissionComplete.
    /// </summary>
    private IEnumerator _ShowRank()
    {
        // Selected Part
        for (int i = 0; i < completeGroup.Length; i++)
        {
            Go.to(completeGroup[i], 0.3f, new GoTweenConfig().localPosition(completeGroup[i].localPosition + GameTools.V3(0,50,0)).setEaseType(GoEaseType.CubicOut));
        }
        Go.to(this, 0.3f, new GoTweenConfig().floatProp("CollectGroupAlpha",0).setEaseType(GoEaseType.CubicOut));
        yield return CoroutineReturnHelper.shortWait0030;
        rankPanel.gameObject.SetActive(true);
        RankAlpha = 0;
        Go.to(this,0.3f,new GoTweenConfig().floatProp("RankAlpha",1).setEaseType(GoEaseType.CubicOut));
        yield return CoroutineReturnHelper.shortWait0060;
        // A sub-score of 0 is neither counted nor waited on, and its label keeps whatever it
        // showed before.
        if (_maxChainScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("MaxChainScore", _maxChainScore)).setOnUpdateHandler
            (c => {rankMaxChainScore.text = PublicString.ToCommaString(MaxChainScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0060;
        }
        if (_comboScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("ComboScore", _comboScore)).setOnUpdateHandler
            (c => {rankComboScore.text = PublicString.ToCommaString(ComboScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0060;
        }
        if (_roundScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("RoundScore", _roundScore)).setOnUpdateHandler
            (c => {rankRoundScore.text = PublicString.ToCommaString(RoundScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0060;
        }
        if (_timeScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("TimeScore", _timeScore)).setOnUpdateHandler
            (c => {rankTimeScore.text = PublicString.ToCommaString(TimeScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0060;
        }
        if (_damageScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("DamageScore", _damageScore)).setOnUpdateHandler
            (c => {rankDamageScore.text = PublicString.ToCommaString(DamageScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0200;
        }
        // Moving the panel left by 500 while its clip offset moves right by 500 scrolls the panel
        // content to the total-score part.
        Go.to(rankPanel.transform, 0.5f, new GoTweenConfig().localPosition(GameTools.V3(-500,0,0)).setEaseType(GoEaseType.QuintOut));
        Go.to(this, 0.5f, new GoTweenConfig().vector2Prop("RankOffset", GameTools.V2(500, 0)).setEaseType(GoEaseType.QuintOut));
        yield return CoroutineReturnHelper.shortWait0080;

        Go.to(this, 0.5f, new GoTweenConfig().intProp("Score", _rankScore)).setOnUpdateHandler
        (c => {rankScore.text = PublicString.ToCommaString(Score);});
        AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        yield return CoroutineReturnHelper.shortWait0060;

        rankSprite.gameObject.SetActive(true);
        // The server's rank string, upper-cased, is used as the sprite name and shown at 0.8 of
        // its pixel-perfect size.
        rankSprite.spriteName = _rank.ToUpper();
        rankSprite.MakePixelPerfect();
        rankSprite.SetDimensions((int)(rankSprite.width * 0.8f) , (int)(rankSprite.height * 0.8f));
        // S and A get their own sounds; every other rank uses the default one.
        switch(rankSprite.spriteName)
        {
            case "S":
                AudioManager.GetInstance().PlaySfx (SFXUI.TGS_RankPerfect);
                break;
            case "A":
                AudioManager.GetInstance().PlaySfx (SFXUI.TGS_RankGreat);             
                break;
            default:
                AudioManager.GetInstance().PlaySfx (SFXUI.TGS_RankGood);
                break;
        }
        // The rank letter grows from 0 to full size with an overshooting ease.
        rankSprite.transform.localScale = Vector3.zero;
        Go.to(rankSprite.transform, 0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut));

        yield return CoroutineReturnHelper.shortWait0150;
        ChangeState(BattleResultState.ShowMissionComplete);
    }

    /// <summary>
    /// Jumps the rank panel to its final scrolled layout with every score and the rank letter
    /// filled in, then moves to ShowMissionComplete.
    /// </summary>
    private void _SkipRank()
    {
        StopAllCoroutines();
        rankPanel.gameObject.SetActive(true);
        rankPanel.transform.localPosition = GameTools.V3(-500,0,0);
        rankPanel.clipOffset = GameTools.V2(500, 0);
        rankMaxChainScore.text = PublicString.ToCommaString(_maxChainScore);
        rankComboScore.text = PublicString.ToCommaString(_comboScore);
        rankRoundScore.text = PublicString.ToCommaString(_roundScore);
        rankTimeScore.text = PublicString.ToCommaString(_timeScore);
        rankDamageScore.text = PublicString.ToCommaString(_damageScore);
        rankScore.text = PublicString.ToCommaString(_rankScore);
        SetRank();
        ChangeState(BattleResultState.ShowMissionComplete);
    }

    private void SetRank()
    {
        rankSprite.gameObject.SetActive(true);
        rankSprite.spriteName = _rank.ToUpper();
        rankSprite.MakePixelPerfect();
        rankSprite.SetDimensions((int)(rankSprite.width * 0.8f) , (int)(rankSprite.height * 0.8f));
    }

    /// <summary>
    /// Wraps finiteCyclePanel.alpha as a float property.
    /// </summary>
    public float FiniteCycleAlpha { get { return finiteCyclePanel.alpha; } set { finiteCyclePanel.alpha = value; } }

    /// <summary>
    /// Tweened against the finite-cycle panel position in the same way as RankOffset.
    /// </summary>
    public Vector2 FiniteCycleOffset { get { return finiteCyclePanel.clipOffset; } set { finiteCyclePanel.clipOffset = value; } }

    /// <summary>
    /// Same layout as _ShowRank with three sub-scores and a total, without a rank letter.
    /// </summary>
    private IEnumerator _ShowFiniteCycle()
    {
        // Selected Part
        for(int i = 0; i < completeGroup.Length; i++)
        {
            Go.to(completeGroup[i], 0.3f, new GoTweenConfig().localPosition(completeGroup[i].localPosition + GameTools.V3(0,50,0)).setEaseType(GoEaseType.CubicOut));
        }
        Go.to(this, 0.3f, new GoTweenConfig().floatProp("CollectGroupAlpha",0).setEaseType(GoEaseType.CubicOut));
        yield return CoroutineReturnHelper.shortWait0030;
        finiteCyclePanel.gameObject.SetActive(true);
        FiniteCycleAlpha = 0;
        Go.to(this, 0.3f, new GoTweenConfig().floatProp("FiniteCycleAlpha",1).setEaseType(GoEaseType.CubicOut));
        yield return CoroutineReturnHelper.shortWait0060;
        if (_floorScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("FloorScore", _floorScore)).setOnUpdateHandler
            (c => {finiteCycleFloorScore.text = PublicString.ToCommaString(FloorScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0060;
        }  
        if (_completeBonusScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("CompleteBonusScore", _completeBonusScore)).setOnUpdateHandler
            (c => {finiteCycleCompleteBonus.text = PublicString.ToCommaString(CompleteBonusScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0060;
        }
        if (_specialBonusScore > 0)
        {
            Go.to(this, 0.4f, new GoTweenConfig().intProp("SpecialBonusScore", _specialBonusScore)).setOnUpdateHandler
            (c => {finiteCycleSpecialBonus.text = PublicString.ToCommaString(SpecialBonusScore);});
            AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
            yield return CoroutineReturnHelper.shortWait0200;
        }
        Go.to(finiteCyclePanel.transform, 0.5f, new GoTweenConfig().localPosition(GameTools.V3(-500,0,0)).setEaseType(GoEaseType.QuintOut));
        Go.to(this, 0.5f, new GoTweenConfig().vector2Prop("FiniteCycleOffset", GameTools.V2(500, 0)).setEaseType(GoEaseType.QuintOut));
        yield return CoroutineReturnHelper.shortWait0080;

        Go.to(this, 0.5f, new GoTweenConfig().intProp("FiniteCycleScore", _finiteCycleScore)).setOnUpdateHandler
        (c => {finiteCycleScore.text = PublicString.ToCommaString(FiniteCycleScore);});
        AudioManager.GetInstance().PlaySfx (SFXUI.CountNumber);
        yield return CoroutineReturnHelper.shortWait0060;
        ChangeState(BattleResultState.ShowMissionComplete);
    }

    /// <summary>
    /// Jumps the finite-cycle panel to its final layout and scores, then moves to
    /// ShowMissionComplete.
    /// </summary>
    private void _SkipFiniteCycle()
    {
        StopAllCoroutines();
        finiteCyclePanel.gameObject.SetActive(true);
        finiteCyclePanel.transform.localPosition = GameTools.V3(-500,0,0);
        FiniteCycleOffset = GameTools.V2(500, 0);
        finiteCycleFloorScore.text = PublicString.ToCommaString(_floorScore);
        finiteCycleCompleteBonus.text = PublicString.ToCommaString(_completeBonusScore);
        finiteCycleSpecialBonus.text = PublicString.ToCommaString(_specialBonusScore);
        finiteCycleScore.text = PublicString.ToCommaString(_finiteCycleScore);
        ChangeState(BattleResultState.ShowMissionComplete);
    }
	/// <summary>
	/// Shows the mission message if MissionMessageManager allows it, otherwise moves straight to
	/// ShowUnlockStage.
	/// </summary>
	private void _ShowMissionComplete()
	{
		if(MissionMessageManager.GetInstance().CanShowMessage())
		{
			_ShowMissionCompleteDialog();
		}
		else
		{
			ChangeState(BattleResultState.ShowUnlockStage);
		}
	}

    private void _ShowMissionCompleteDialog()
	{            
        // When the message is closed the overlay is faded out if shown, then ShowUnlockStage runs.
        MissionMessageManager.GetInstance().ShowMessage(
		    new SimpleCallback(()=>
            {
                if(FadeInAlpha == 0f)
                {
                    ChangeState(BattleResultState.ShowUnlockStage);
                }
                else
                {
                    Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0f).setEaseType(GoEaseType.CubicOut))
                    .setOnCompleteHandler(c => {ChangeState(BattleResultState.ShowUnlockStage);});
                }
            })
		);
	}


    #region Unlock Stage

    /// <summary>
    /// Only the first entry of _unlockStageArray gets a dialog; with no unlocks the overlay is
    /// cleared and the flow goes to AddFriend.
    /// </summary>
    private void _ShowUnlockStageAnimation()
    {
        if (_isUnlockStage && _unlockStageArray != null && _unlockStageArray.Length > 0)
        {
            if(FadeInAlpha == 0f)
            {
                Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0.78f).setEaseType(GoEaseType.CubicOut))
                .setOnCompleteHandler(c => {_ShowUnlockStageAnimationDialog(_unlockStageArray[0]);});
            }
            else
            {
                _ShowUnlockStageAnimationDialog(_unlockStageArray[0]);
            }
        }
        else
        {
            if(FadeInAlpha == 0f)
            {
                ChangeState(BattleResultState.AddFriend);
            }
            else
            {
                Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0f).setEaseType(GoEaseType.CubicOut))
                .setOnCompleteHandler(c => {ChangeState(BattleResultState.AddFriend);});
            }
        }
    }

    /// <summary>
    /// The stage name comes from YPData.floors.GetStageName; both buttons fade the overlay out if
    /// shown and go to AddFriend.
    /// </summary>
    private void _ShowUnlockStageAnimationDialog(int stageId)
    {
        DialogManager.GetInstance().ShowStageUnlockDialog(LM.Text("LABEL_UNLOCK_STAGE_TITLE", TranslationTable.MCSV), string.Format(LM.Text("LABEL_UNLOCK_STAGE_CONTENT", TranslationTable.MCSV), YPData.floors.GetStageName(stageId)), new SimpleCallback(() =>
            {
                if(FadeInAlpha == 0f)
                {
                    ChangeState(BattleResultState.AddFriend);
                }
                else
                {
                    Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0f).setEaseType(GoEaseType.CubicOut))
                    .setOnCompleteHandler(c => {ChangeState(BattleResultState.AddFriend);});
                }
            }), 
            new SimpleCallback(() =>
            {
                if(FadeInAlpha == 0f)
                {
                    ChangeState(BattleResultState.AddFriend);
                }
                else
                {
                    Go.to(this, 0.5f, new GoTweenConfig().floatProp("FadeInAlpha", 0f).setEaseType(GoEaseType.CubicOut))
                    .setOnCompleteHandler(c => {ChangeState(BattleResultState.AddFriend);});
                }
            }));
    }

    #endregion

    #region Add Friend

    /// <summary>
    /// Offers a friend request for the helper used in this battle unless the floor is 1, the
    /// helper's id has 4 characters or fewer, or the helper is already a friend type; that branch
    /// does not advance the state here.
    /// </summary>
    private void _AddFriend()
    {
        if (YPData.curFloorData != null && YPData.curFloorData.floorId != 1 && YPData.curFriendData != null && YPData.curFriendData.friendId.Length > 4
        && YPData.curFriendData.type != BattleHelperType.Friend && YPData.curFriendData.type != BattleHelperType.FacebookAndFriend)
        {
             if(FriendRequestManager.GetInstance() != null)
             {
                 FriendRequestManager.GetInstance().ReceiveFriendData(YPData.curFriendData.friendName, YPData.curFriendData.lv.ToString(), YPData.curFriendData.statusMessage,
                YPData.curFriendData.lastLoginTimeStamp, YPData.curFriendData.friendCard , true);
             }
        }
        else
        {
            ChangeState(BattleResultState.ShowButton);
        }
    }
    #endregion
    /// <summary>
    /// Wraps buttonGroup.alpha as a float property.
    /// </summary>
    public float ButtonGroupAlpha { get { return buttonGroup.alpha; } set { buttonGroup.alpha = value; } }

    /// <summary>
    /// Fades the retry and quit buttons in over 0.3 seconds, stops any screen recording when the
    /// fade ends, and turns scrolling back on when the character exp section exists.
    /// </summary>
    private void _ShowButtons()
    {
        buttonGroup.gameObject.SetActive(true);
        ButtonGroupAlpha = 0;
        Go.to(this, 0.3f, new GoTweenConfig().floatProp("ButtonGroupAlpha", 1).setEaseType(GoEaseType.CubicOut))
        .setOnCompleteHandler(c => {StopRecording();});
        if(_stageExp > 0)
        {
            UIScrollView sv = bottomPanel.GetComponent<UIScrollView>();
            sv.enabled = true;
        }
    }

    /// <summary>
    /// Only when a recording is running: it is stopped with the stage and floor names attached, and
    /// the sharing modal is shown.
    /// </summary>
    private void StopRecording()
    {
        VideoRecording vc = VideoRecording.GetInstance();
        if (vc != null && vc.isRec)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["stage"] = YPData.curFloorData.stageName;
            dict["floor"] = YPData.curFloorData.floorName;
            vc.StopRecording(dict);
            vc.ShowSharingModal();
        }
    }

    #region Exit Button
    /// <summary>
    /// Only the four stat counters and the player level bar can be skipped; in any other state the
    /// call does nothing.
    /// </summary>
    [ContextMenu("Skip()")]
    public void Skip()
    {
        switch (_state)
        {
            case BattleResultState.ShowCoinGain:
                _SkipCoinGain();
                break;

            case BattleResultState.ShowExpGain:
                _SkipExpGain();
                break;

            case BattleResultState.ShowHighestDmg:
                _SkipHighestDmg();
                break;

            case BattleResultState.ShowHighestCombo:
                _SkipHighestCombo();
                break;

            case BattleResultState.ShowHighestChain:
                _SkipHighestChain();
                break;

            case BattleResultState.ShowLevelUp:
                _SkipLevelUp();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Not limited by state, unlike Quit; the callback switches the menu to the battle content and
    /// then clears the result data.
    /// </summary>
    [ContextMenu("Retry()")]
    public void Retry()
    {
        // Disables the UIButton component itself; Init used isEnabled for the floor-1 and
        // daily-limit case.
        retryButton.enabled = false; // Prevent double click

        // Audio
        AudioManager.GetInstance().PlaySfx (SFXUI.Click);
        SimpleCallback callback = new SimpleCallback(()=> {
            MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent((int)MenuSceneState.Battle);
            StartCoroutine(_ClearUp());
        });

        _Exit(callback);
    }

    /// <summary>
    /// Only works once the buttons are shown; the callback switches the menu to the floor content
    /// and then clears up.
    /// </summary>
    [ContextMenu("Quit()")]
    public void Quit()
    {
        if (_state == BattleResultState.ShowButton)
        {
            quitButton.enabled = false; // Prevent double click
            
            // Audio
            AudioManager.GetInstance().PlaySfx (SFXUI.Click);
            SimpleCallback callback = new SimpleCallback(()=> {
                MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent((int)MenuSceneState.Floor);
                StartCoroutine(_ClearUp());
            });

            _Exit(callback);
        }
    }

    /// <summary>
    /// If the floor has a story with show order 1 and a non-zero story id, it plays first and gets
    /// the callback; otherwise the callback runs at once.
    /// </summary>
    void _Exit(SimpleCallback callback)
    {
        if(YPData.curFloorData.StoryShowOrder.Contains(1))
        {
            // The index of show order 1 selects the matching entries in Story, StoryShowPosition,
            // StoryShowTime and StoryBgm.
            int inx = YPData.curFloorData.StoryShowOrder.IndexOf(1);

            if(YPData.curFloorData.Story[inx] != 0 && StoryManager.GetInstance() != null)
            {
                StoryManager.GetInstance().InitStory(YPData.curFloorData.Story[inx].ToString()
                        , YPData.curFloorData.StoryShowOrder[inx],
                        YPData.curFloorData.StoryShowPosition[inx],
                        YPData.curFloorData.StoryShowTime[inx],
                        YPData.curFloorData.StoryBgm[inx],
                        callback, null);
            }
            else
            {
                callback.SendCallback();
            }
        }
        else
        {            
            callback.SendCallback();
        } 
    }
	/// <summary>
	/// Runs after the menu switch: it frees the boss screenshot and render textures, clears the
	/// current floor and team, removes this result screen, waits a frame and forces a full garbage
	/// collection.
	/// </summary>
	private IEnumerator _ClearUp()
	{
		yield return null;
		Destroy(YPData.bossCaptureScreen);
		YPData.bossCaptureScreen = null;
        RenderTextureHolder.Destory();
		YPData.curFloorData = null;
		// The team is cleared before being set to null; code that still reads YPData.curTeamData
		// or curFloorData after this point meets null.
		YPData.curTeamData.Clear();
		YPData.curTeamData = null;
        MenuSceneSingleton<MenuController>.GetInstance().RemoveBattleResult();
        yield return null;
        ResourcesManager.GetInstance().SwitchTextureReleaseBattle(true);
        // The double GC.Collect around WaitForPendingFinalizers also reclaims objects that were
        // waiting for their finalizers.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
	}
    #endregion
}
