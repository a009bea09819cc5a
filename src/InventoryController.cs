/*
 * Runs the card menu pages: inventory browsing, selling, amplify material picking, upgrade
 * (merge), evolution and the handbook list. Each Show or Load method sets up the shared bottom-bar
 * widgets. It then builds a list of CardButtonData from YPData.userData.cardDic and hands it to
 * CardGridController's grid view. Selection methods change shared state (removeCardIdList,
 * amplifyCardIdList, materialDic, evolMaterialList, multipleTargetArr) and refresh the grid and
 * labels. Confirm methods check gold and material counts, show DialogManager dialogs and call
 * APICallHelper, whose success callbacks refresh local data and start animations. The upgrade,
 * amplify and evolution pages all read selectedCard, so it must be set before they load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One scene-level instance serves every card page, so per-page state stays in fields between
/// calls. Each page's Show or Load method must reset the state it uses before its selection methods
/// run.
/// </summary>
public class InventoryController : MenuSceneSingleton<InventoryController>
{
    //備份用到
    public Card selectedCard; //主要卡片
    /// <summary>
    /// Copy of selectedCard made in _SetData. The upgrade preview and UpgradeAnimation.Play use it
    /// as the "before" card, so display math never changes the real card in cardDic.
    /// </summary>
    public Card tempCard; //暫時卡片
    #region Inventory Page
    public UILabel soulLabel;
    public UILabel cardCountLabel;
    public UILabel cardCountLabel2;
    public GameObject goTargetMonsterInfo;
    public UISprite animationMask;

    public GameObject goMidBottomBtnHolder;
    public GameObject goCardCountHolder;
    public GameObject goSellCardHolder;
    public SimpleButton sellCardPageBtn;
    public SimpleButton handbookPageBtn;
    public SimpleButton confirmSellCardBtn;
    public SimpleButton addSpaceBtn;
    public SimpleButton addFriendSpaceBtn;
    public UISprite sptFriendCountIcon;
    public UISprite handbookLock;

    /// <summary>
    /// NGUI-style colour tag. _endRichString closes it, so text wrapped between the two gets that
    /// colour.
    /// </summary>
    private string _yellowString = "[FFFF00]";
    private string _whiteString = "[FFFFFF]";
    private string _endRichString = "[-]";
    #endregion
    #region Upgrade Page
    public GameObject goMatrialPartHolder;
    public GameObject goDetailPartHolder;
    public GameObject goButtonSetAHolder;
    public GameObject goButtonSetBHolder;
    public CardButton selectCardButton;
    public SimpleButton selectMatrerialBtn;
    public SimpleButton confirmUpgradeBtn;
    public GameObject goUpgradeMonsterHolder;
    public GameObject goUpgradeCardButton;
    public List<GameObject> upgradeMaterialHolderList;
    public List<CardButton> updateMaterialBtnList;
    /// <summary>
    /// Maps bottom-bar slot index (0 to 4) to a material cardId. Keys can be sparse: after removing
    /// slot 1, keys 0 and 2 remain, and the next SelectMaterial fills slot 1 first.
    /// </summary>
    public Dictionary<int, int> materialDic = new Dictionary<int, int>();
    /// <summary>
    /// SetSelectMaterial stores a specific slot here, and SelectSingleMaterial then writes into
    /// that slot.
    /// </summary>
    public int selectedMatIndex = -1; //=-1 : using all material selection
    public Card upgradeCard;
    /// <summary>
    /// Total EXP the chosen materials would give, recomputed from materialDic by CalculateMergeExp
    /// on every _SetData.
    /// </summary>
    public int mergeExp;
    public UILabel mergePerLabel;
    public UILabel mergeCoinLabel;
    public UILabel selectCardMaxLvLabel;
    public UILabel lvMidLabel;
    public MHLabel toLvLabel;
    public MHLabel selectCardCurrentLvLabel;
    public MHLabel selectCardHpLabel;
    public MHLabel selectCardAtkLabel;
    public MHLabel selectCardRecLabel;

    /// <summary>
    /// Gold cost of the current merge, set in _SetExpLabel. ConfirmUpgrade refuses to proceed when
    /// userData.gold is below it.
    /// </summary>
    public int mergeCoin;
    public MHLabel mergeExpLabel;
    public MHLabel nextLevelExpLabel;
    public UILabel sumUpExpLabel;
    public UISprite upgradeExpBar;
    private float _expBarWidth = 170f;

    private GameObject _upgradeCardEffect3dCamPrefab; //Effect Camera3D
    private GameObject _upgradeCardEffect3dCamObj;
    public UpgradeEffectStarter updateEffectStarter;
    private List<GameObject> _addedEffectList = new List<GameObject>(); //All Effect under Camera3D
    public UpgradeAnimation upgradeAnimation;

    

    #endregion
    #region New Evolution Page


    public Card evolCard;
    /// <summary>
    /// Monster id of selectedCard before evolving. It is passed to CardView.StartPlayEvolAnimation
    /// so the animation can show the old form after the card has changed.
    /// </summary>
    public int be4EvolId;
    public SimpleButton confirmEvolBtn;
    /// <summary>
    /// Set in LoadEvolMonsterPage. It is false when any chosen material carries a protected flag,
    /// and ConfirmEvol stops on it.
    /// </summary>
    private bool isReadyToEvol = false;

    public List<GameObject> evolMaterialHolderList;
    public List<CardButton> evolMaterialBtnList;
    /// <summary>
    /// Cards chosen as single-evolution materials, lowest-ranked first per required monster.
    /// EvolAPI sends their ids when isMultipleEvol is false.
    /// </summary>
    public List<Card> evolMaterialList = new List<Card>();
    /// <summary>
    /// Required count per material monster id, built from selectedCard.monster.evolutionRule.
    /// </summary>
    public Dictionary<int, int> materialCount = new Dictionary<int, int>();

    /// <summary>
    /// True only when the player chose the multi option in ConfirmEvol's dialog. EvolAPI then sends
    /// multipleTargetArr and multipleMaterialArr instead of evolMaterialList.
    /// </summary>
    public bool isMultipleEvol;
    /// <summary>
    /// One target cardId per evolution in a multi-evolve. Index i pairs with
    /// multipleMaterialArr[i].
    /// </summary>
    public int[] multipleTargetArr;
    public int[][] multipleMaterialArr;
    public int multipleResultCount;

    public GameObject cardAHolder;
    public CardButton cardAButton;
    public UILabel cardEvolCoinLabel;
    public MHLabel cardAIdLabel;
    public MHLabel cardANameLabel;
    public MHLabel cardALvLabel;
    public MHLabel cardATeamCostLabel;
    public MHLabel cardASkillLvLabel;
    public MHLabel cardAHpLabel;
    public MHLabel cardAAtkLabel;
    public MHLabel cardARecLabel;

    public GameObject cardBHolder;
    public CardButton cardBButton;
    public MHLabel cardBIdLabel;
    public MHLabel cardBNameLabel;
    public MHLabel cardBLvLabel;
    public MHLabel cardBTeamCostLabel;
    public MHLabel cardBSkillLvLabel;
    public MHLabel cardBHpLabel;
    public MHLabel cardBAtkLabel;
    public MHLabel cardBRecLabel;

    public ParticleSystem effect1;
    public ParticleSystem effect2;
    public ParticleSystem effect3;
    #endregion
    #region Sell Card
    /// <summary>
    /// Guards the top/favor sync in MoveOutInventoryAPI. This controller only clears it after a
    /// successful sync or when no difference is found.
    /// </summary>
    public bool isChange = false;

    /// <summary>
    /// Set by ConfirmEvol's paths before moving to TeamPage. EvolAPI sends a request only while it
    /// is true and clears it right after.
    /// </summary>
    public bool isEvol = false;
    /// <summary>
    /// Snapshots of top and favor cardIds taken in ShowInventory. MoveOutInventoryAPI compares the
    /// current flags against them to decide whether to call the server.
    /// </summary>
    private List<int> _topList = new List<int>();
    private List<int> _favorList = new List<int>();
    public List<int> removeCardIdList;

    public UILabel leftBtnLabel1;
    public UILabel leftBtnLabel2;
    public UISprite sptCoinIcon;
    public int sellCoin;
    #endregion
    #region Amplify Card
    /// <summary>
    /// Maximum number of cards SelectCardInAmplify accepts. Taps beyond it are ignored.
    /// </summary>
    public int amplifyCountLimit = 5;
    public List<int> amplifyCardIdList;
    #endregion
    public GameObject blocker; //升級時的Blocker


    //不跳出警示框的Card ID
    private List<int> _sellNoWarnList = new List<int>()
    {
        269, //小花
    };
    /// <summary>
    /// Monster ids of materials that skip the four-star warning in ConfirmUpgrade.
    /// </summary>
    private List<int> _upgradeNoWarnList = new List<int>()
    {
        253, //小洪
        256, //小水
        259, //小光
        262, //小闇
        265, //小心
    };

    public float animationTime = 1.0f;

    /// <summary>
    /// Shown while the sell request is in flight, then hidden by both the success and the failure
    /// callback.
    /// </summary>
    public GameObject blockerForSellCard;

    /// <summary>
    /// Set by ShowInventory. Nothing in this controller resets it.
    /// </summary>
    public bool isInventory1Show;
    #region Initializing
    /// <summary>
    /// Only the first instance registers as the singleton. A later duplicate leaves _instance
    /// pointing at the earlier one.
    /// </summary>
    void Awake ()
    {
        if (MenuSceneSingleton<InventoryController>._instance == null)
        {
            MenuSceneSingleton<InventoryController>._instance = this;
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Binds default callbacks once. LoadUpgradeMonsterPage and LoadEvolMonsterPage re-init
        // these buttons each time, with LABEL_EVOLVE replacing LABEL_EVOLUTION on the evolve
        // button.
        confirmUpgradeBtn.Init(GameTools.CreateCallback(ConfirmUpgrade),
            LM.Text(LMConst.LABEL_OK));
        confirmEvolBtn.Init(GameTools.CreateCallback(ConfirmEvol),
            LM.Text(LMConst.LABEL_EVOLUTION));
    }
    #endregion


    #region Inventory Function
    /// <summary>
    /// Load PageInventory
    /// </summary>
    public void ShowInventory()
    {
        // Marks the plain inventory mode as shown.
        isInventory1Show = true;

        // The button holder's x position marks the mode: -108 for inventory, -23 for sell and
        // amplify, 90 for the handbook.
        goMidBottomBtnHolder.transform.localPosition = new Vector3(-108f, -18f, 0f);

        sellCardPageBtn.gameObject.SetActive(true); //開啟Sell card
        handbookPageBtn.gameObject.SetActive(true); //開啟Handbook
        AddSpaceButtonToggle(true); //增加卡片位置
        goCardCountHolder.SetActive(true);
        confirmSellCardBtn.gameObject.SetActive(false);
        goSellCardHolder.SetActive(false);
        handbookLock.gameObject.SetActive(false);

        sellCardPageBtn.Init(GameTools.CreateCallback(GoSellCardView), LM.Text(LMConst.LABEL_SELL));
        sellCardPageBtn.isEnable = true;
        handbookPageBtn.uiLabel.gameObject.SetActive(true);
        confirmSellCardBtn.uiLabel.gameObject.SetActive(false);

        // Hides the upgrade blocker in case an upgrade animation left it active.
        UpgradeAnimationFinish();

        handbookPageBtn.Init(GameTools.CreateCallback(()=>MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.HandbookPage)), LM.Text(LMConst.LABEL_BESTIARY));
        
        // The loop builds one grid entry per owned card and snapshots top/favor ids in the same
        // pass. MoveOutInventoryAPI later compares against these lists.
        var userData = YPData.userData;
        _topList = new List<int>();
        _favorList = new List<int>();
        var dataList = new List<CardButtonData>();
        foreach(var item in userData.cardDic)
        {
            var data = new CardButtonData(item.Value, true);
            dataList.Add(data);
            if (item.Value.isTop) 
                _topList.Add(item.Value.cardId);
            if (item.Value.isFavor)
                _favorList.Add(item.Value.cardId);
        }

        // Works on a copy, so removing matched ids does not change userData.newCardList. Each
        // removal marks at most one card per id, and the loop stops early once every new id has
        // been matched.
        List<int> _newCardId = new List<int>(YPData.userData.newCardList);

        for(int i=0; i<dataList.Count; i++)
        {
            if(_newCardId.Contains(dataList[i].card.cardId))
            {
                dataList[i].isNewCard = true;
                _newCardId.Remove(dataList[i].card.cardId);
            }
            if (_newCardId.Count == 0)
                break;
        }


        // At or above the global capacity the add-space button is hidden. Otherwise it is shown
        // and bound to AddInventory.
        if (userData.maxInventorySize >= YPData.globalSettings.inventoryCapacity)
        {
            AddSpaceButtonToggle(false);
        }
        else
        {
            AddSpaceButtonToggle(true, GameTools.CreateCallback(AddInventory));
        }

        UpdateCardCountLabel();
        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, cardList: dataList);
    }

    /// <summary>
    /// 傳送需要更新的本地資訊
    /// </summary>
    public void MoveOutInventoryAPI()
    {
        // Rebuilds the new-card list before UpdateUserData so the main menu reflects what the
        // player has now seen.
        YPData.userData.RebuildNewCardList();

        MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();

        // Only when flags may have changed does the method compare lists. Otherwise it goes
        // straight back to the previous view.
        if (isChange)
        {
            bool isSetTopFav = false;

            List<int> newTopList = new List<int>();
            List<int> newFavorList = new List<int>();
            foreach (var item in YPData.userData.cardDic)
            {
                if (item.Value.isFavor)
                    newFavorList.Add(item.Value.cardId);
                if (item.Value.isTop)
                    newTopList.Add(item.Value.cardId);
            }

            // A different count means a change. With equal counts the check is positional, so the
            // same ids in another order also count as a change.
            if (newTopList.Count != _topList.Count || newFavorList.Count != _favorList.Count)
            {
                isSetTopFav = true;
            }
            else
            {
                if (newTopList.Count == _topList.Count)
                {
                    for (int i = 0; i < newTopList.Count; i++)
                    {
                        if (newTopList[i] != _topList[i])
                        {
                            isSetTopFav = true;
                            break;
                        }
                    }
                }
                if (newFavorList.Count == _favorList.Count)
                {
                    for (int i = 0; i < newFavorList.Count; i++)
                    {
                        if (newFavorList[i] != _favorList[i])
                        {
                            isSetTopFav = true;
                            break;
                        }
                    }
                }
            }

            if (isSetTopFav)
            {
                Debug.Log("APICallHelper.CardSetTopFav");
                // Sends the complete current top and favor lists, not just the differences. The
                // view moves back only in the success callback, so it waits for the reply.
                APICallHelper.CardSetTopFav(
                    newTopList.ToArray(),
                    newFavorList.ToArray(),
                    (rtnData) =>
                    {
                        isChange = false;
                        MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
                    });
            }
            else
            {
                isChange = false;
                MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
            }
        }
        else
        {
            MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
        }
    }

    /// <summary>
    /// 更新卡片數量
    /// </summary>
    public void UpdateCardCountLabel()
    {
        // Both labels get the same "owned / max" text, for example "45 / 60".
        cardCountLabel.text = YPData.userData.cardDic.Count + " / " + YPData.userData.maxInventorySize;
        cardCountLabel2.text = YPData.userData.cardDic.Count + " / " + YPData.userData.maxInventorySize;

        // This only hides the add-space button once capacity is reached. It never shows it again;
        // ShowInventory handles that.
        if (YPData.userData.maxInventorySize >= YPData.globalSettings.inventoryCapacity)
        {
            AddSpaceButtonToggle(false);
        }
    }
    #endregion
    /// <summary>
    /// Stores the card for later upgrade/evolve/amplify pages and opens its profile.
    /// </summary>
    public void SelectCard(Card card)
    {
        selectedCard = card;
        MenuSceneSingleton<MonsterProfileController>.GetInstance().ShowMonsterProfile(card);
    }

    /// <summary>
    /// The count label refreshes only through the dialog's callback, so a purchase there updates
    /// "owned / max" and may hide the add-space button.
    /// </summary>
    public void AddInventory()
    {
        DialogManager.GetInstance().ShowAddInventorySlotDialog(null,
            GameTools.CreateCallback(() => 
            {
                UpdateCardCountLabel();
            }));
    }
    /// <summary>
    /// Load Upgrade Page
    /// </summary>
    public void LoadUpgradeMonsterPage()
    {
        // Localizes fixed stat captions found by hierarchy path. If the panel is not in the scene
        // the captions are skipped and the page still loads.
        GameObject MiddlePanel = GameObject.Find("UI/UI Root/BottomAnchor/Container/BottomPanel");
        if (MiddlePanel != null)
        {
            Transform ProfilePanel = MiddlePanel.transform.PathChild("LevelUpBottomHolder", "Holder", "TargetMonsterInfo", "TargetStatusInfo");
            ProfilePanel.PathComponent<UILabel>("Life", "LifeLabel").text = LM.Text(LMConst.CHRDIALOG_HP);
            ProfilePanel.PathComponent<UILabel>("Attack", "AttackLabel").text = LM.Text(LMConst.CHRDIALOG_ATK);
            ProfilePanel.PathComponent<UILabel>("Recover", "RecoverLabel").text = LM.Text(LMConst.CHRDIALOG_REV);
            ProfilePanel.PathComponent<UILabel>("Exp (1)", "RecoverLabel").text = LM.Text(LMConst.LABEL_ENHANCE_INCEXP);
        }


        // The button is re-bound on every load, so the OK label and callback are reapplied even if
        // another page changed them.
        confirmUpgradeBtn.Init(GameTools.CreateCallback(ConfirmUpgrade), LM.Text(LMConst.LABEL_OK));
        mergeExp = 0;
        _SetData();
    }
    
    private void _SetData()
    {
		// Does nothing when selectedCard is no longer owned, so the preview and the bottom bar
		// stay as they were.
		if (YPData.userData.cardDic.ContainsKey(selectedCard.cardId))
		{
			// Re-reads the card so the preview starts from current stats, not from the object
			// passed earlier.
			selectedCard = YPData.userData.cardDic[selectedCard.cardId];

			// activeSkillExp is copied explicitly after getCopy so the preview keeps the skill
			// progress.
			tempCard = selectedCard.getCopy();
			tempCard.activeSkillExp = selectedCard.activeSkillExp;
			// Order matters. CalculateMergeExp fills mergeExp, and _SetExpLabel uses it to build
			// upgradeCard, which _SetCardLabel then reads as the "after" card.
			CalculateMergeExp();
            _SetExpLabel(mergeExp);
            _SetCardLabel(tempCard, upgradeCard);
            SetBottomBarContent();

            var selectCardData = new CardButtonData(tempCard);
            selectCardButton.Init(selectCardData, null, true, true, false);
            selectCardButton.ShowSkillInfo();
		}
    }

    /// <summary>
    /// Sums each material's mergeExp, scaled by 1.5 and truncated when its attribute matches
    /// tempCard's. For example, 101 EXP with a matching attribute gives 151, and adding an 80 EXP
    /// non-matching material makes 231. A material id missing from cardDic throws
    /// KeyNotFoundException here.
    /// </summary>
    public void CalculateMergeExp()
    {
        mergeExp = 0;
        foreach (var item in materialDic)
        {
            var material = YPData.userData.cardDic[item.Value];
            int exp = material.mergeExp;
            if (tempCard.attribute == material.attribute)
                exp = (int)(exp * 1.5f);

            mergeExp += exp;
        }
    }

    /// <summary>
    /// Remembers which slot the single-selection page will fill, then opens that page.
    /// </summary>
    public void SetSelectMaterial(int index)
    {
        selectedMatIndex = index;
        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.UpgradeMonsterSelectionPage);
    }

    #region Set  Label
    /// <summary>
    /// Builds upgradeCard as tempCard advanced by mExp, then fills the EXP, next-level and cost
    /// labels from it. The labels tween only when the preview actually differs from the current
    /// card.
    /// </summary>
    private void _SetExpLabel(int mExp, bool isResult = false)
    {
        upgradeCard = this.tempCard.getCopy();
        upgradeCard = upgradeCard.CreateCardWithExpOffset(mExp);
        mergeExpLabel.text = PublicString.ToCommaString(mExp) + " EXP";
        if (upgradeCard.exp > this.selectedCard.exp)
            mergeExpLabel.isTween = true;
        else
            mergeExpLabel.isTween = false;

        // EXP still needed equals the span of the current level minus the EXP earned inside it.
        // For example, with LevelToExp(5)=1000, LevelToExp(6)=1500 and exp 1200: 500 - 200 = 300.
        int levelUpNeedExp = 0;
        if (upgradeCard.level != upgradeCard.maxLevel)
        {
            int expOnCurrentLevel = (upgradeCard.LevelToExp(upgradeCard.level + 1) - upgradeCard.LevelToExp(upgradeCard.level));
            int expEarnedOnCurrentLevel = (upgradeCard.exp - upgradeCard.LevelToExp(upgradeCard.level));
            levelUpNeedExp = expOnCurrentLevel - expEarnedOnCurrentLevel;
            nextLevelExpLabel.text = PublicString.ToCommaString(levelUpNeedExp) + " EXP";
        }
        else
        {
            nextLevelExpLabel.text = "0 EXP";
        }

        if (materialDic.Count > 0)
            nextLevelExpLabel.isTween = true;
        else
            nextLevelExpLabel.isTween = false;

        // Fraction of the current level already filled. It is computed before the max-level check;
        // at max level the result is ignored and the bar is set full instead.
        var per = (float)(upgradeCard.exp - upgradeCard.LevelToExp(upgradeCard.level)) /
        (float)(upgradeCard.LevelToExp(upgradeCard.level + 1) - upgradeCard.LevelToExp(upgradeCard.level));

        if(upgradeCard.level >= upgradeCard.maxLevel)
        {
            upgradeExpBar.fillAmount = 1f;
            mergePerLabel.text = "100%";
        }
        else
        {
            upgradeExpBar.fillAmount = per; 
            // Truncates to a whole percent, for example 0.437 becomes "43%".
            mergePerLabel.text = _whiteString + (int)(per * 100) + "%" + _endRichString;
        }

        // Cost is the number of materials times a per-material price from selectedCard, for
        // example 3 × 200 = 600.
        mergeCoin = materialDic.Count * GameMaths.MergeCoin(selectedCard);
        mergeCoinLabel.text = PublicString.ToCommaString(mergeCoin);
    }
    /// <summary>
    /// oldCard is the card before merging (tempCard) and newCard is the preview (upgradeCard). The
    /// max level comes from oldCard, while the tween flags compare newCard against selectedCard.
    /// </summary>
    private void _SetCardLabel(Card oldCard, Card newCard)
    {
        selectCardMaxLvLabel.text = oldCard.maxLevel.ToString();
        selectCardCurrentLvLabel.text = newCard.level.ToString();

        selectCardHpLabel.text = PublicString.ToCommaString(newCard.hp);
        selectCardAtkLabel.text = PublicString.ToCommaString(newCard.attack);
        selectCardRecLabel.text = PublicString.ToCommaString(newCard.recover);

        if(newCard.level > selectedCard.level)
        {
            selectCardCurrentLvLabel.isTween = true;
        }
        else
        {
            selectCardCurrentLvLabel.isTween = false;
        }

        // Two-digit levels push the middle label right so it does not overlap the number.
        if (newCard.level >= 10)
        {
            lvMidLabel.transform.localPosition = new Vector3(11, -8, 0);
        }
        else
        {
            lvMidLabel.transform.localPosition = new Vector3(7, -8, 0);
        }

        if (newCard.level > oldCard.level)
        {
            toLvLabel.gameObject.SetActive(true);
            // Indexes intStringArr directly by level, so both levels must fall within that array's
            // range.
            toLvLabel.text
                = "Lv. " + PublicString.intStringArr[oldCard.level] +
                " → " + PublicString.intStringArr[newCard.level];
            toLvLabel.isTween = true;
        }
        else
        {
            toLvLabel.gameObject.SetActive(false);
        }

        if (newCard.hp > selectedCard.hp)
            selectCardHpLabel.isTween = true;
        else
            selectCardHpLabel.isTween = false;

        if (newCard.attack > selectedCard.attack)
            selectCardAtkLabel.isTween = true;
        else
            selectCardAtkLabel.isTween = false;

        if (newCard.recover > selectedCard.recover)
            selectCardRecLabel.isTween = true;
        else
            selectCardRecLabel.isTween = false;
    }
    #endregion
    /// <summary>
    /// Tears down everything ShowUpgradeSelection created. _addedEffectList is left null, so
    /// SetBottomBarContent skips effect cleanup until ShowUpgradeSelection builds a new list.
    /// </summary>
    public void MoveOutUpgradeMonsterPage()
    {
        Debug.Log("MoveOutUpgradeMonsterPage");
        
        materialDic.Clear();
        
        Destroy(_upgradeCardEffect3dCamObj);
        for (int i = 0; i < _addedEffectList.Count; i++)
        {
            Destroy(_addedEffectList[i]);
        }
        _addedEffectList.Clear();
        _addedEffectList = null;
        _upgradeCardEffect3dCamPrefab = null;
        // Passes true to free the animation's effect prefab when leaving the page.
        upgradeAnimation.FreeEffectPrefab(true);
    }
    
    public void ShowUpgradeSelection()
    {
        // Loads and spawns the 3D effect camera each time the page opens;
        // MoveOutUpgradeMonsterPage destroys it. updateEffectStarter comes from that spawned
        // object.
        _upgradeCardEffect3dCamPrefab = Resources.Load<GameObject>("Prefabs/UpgradeEffAni/3DCamera");
        _upgradeCardEffect3dCamObj = GameObject.Instantiate(_upgradeCardEffect3dCamPrefab);
        updateEffectStarter = _upgradeCardEffect3dCamObj.GetComponent<UpgradeEffectStarter>();
        _addedEffectList = new List<GameObject>();

        // LoadUpgradeMonsterPage already calls SetBottomBarContent through _SetData when the card
        // exists. The call below repeats it after the grid is built.
        LoadUpgradeMonsterPage();
        InitUpgradeGridView();
        SetBottomBarContent();
    }
    /// <summary>
    /// Set five cardButton
    /// </summary>
    public void SetBottomBarContent()
    {
        // Destroys the effects attached under the 3D camera before the slots are rebuilt.
        if(_addedEffectList != null)
        {
            for (int i = 0; i < _addedEffectList.Count; i++)
            {
                Destroy(_addedEffectList[i]);
            }
            _addedEffectList.Clear();
        }

        
        // Always lays out five slots, so updateMaterialBtnList must hold at least five buttons.
        // Filled slots show their card; the rest get an Empty button.
        for (int i = 0; i < 5; i++)
        {
            if (materialDic.ContainsKey(i))
            {
                Card targetCard = YPData.userData.cardDic[materialDic[i]];

                #region 暫時調整放大
                // Tapping a filled slot scrolls the grid to that material card.
                var cb = new SimpleCallback(new CallbackDataObj(CardGridController.GetInstance().scrollViewSetter.MoveToItem, targetCard));
                var data = new CardButtonData(targetCard);
                updateMaterialBtnList[i].Init(data, cb, true, false, false);

                updateMaterialBtnList[i].mainWidget.alpha = 1;
                #endregion
            }
            else
            {
                var cardData = new CardButtonData();
                cardData.type = CardButtonType.Empty;
                updateMaterialBtnList[i].Init(cardData);
            }

            // Resets each slot's y position and 0.8 scale.
            updateMaterialBtnList[i].gameObject.transform.localPosition = new Vector3(updateMaterialBtnList[i].gameObject.transform.localPosition.x, 0, 0);
            updateMaterialBtnList[i].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        }
    }
    public void ShowSingleUpgradeSelection()
    {
        var userData = YPData.userData;

        // The first entry is a Remove button. Choosing it lets SelectSingleMaterial empty the
        // target slot.
        var removeData = new CardButtonData(CardButtonType.Remove);

        var dataList = new List<CardButtonData>()
        {
            removeData,
        };

        foreach (var item in userData.cardDic)
        {
            // Excludes helper, in-use, top and favorite cards, plus any card already placed in a
            // slot. A card therefore cannot occupy two slots through this page.
            if (!(item.Value.isHelperCard || item.Value.isUsing || item.Value.cardId == YPData.userData.helperCardId
               || item.Value.isTop || item.Value.isFavor || materialDic.ContainsValue(item.Key)))
            {
                var data = new CardButtonData(item.Value, false);
                dataList.Add(data);
            }
        }
        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, cardList: dataList);
    }

    public void GoUpgradeView()
    {
        var userData = YPData.userData;

        // Counts eligible materials but stops at the first one. Only whether any exist matters:
        // none shows the no-material dialog instead of opening selection.
        var count = 0;
        foreach (var item in userData.cardDic)
        {
            // Same filter as InitUpgradeGridView, including the exclusion of selectedCard, so the
            // check matches what the selection grid will list.
            if (!(item.Value.isHelperCard || item.Value.isUsing || item.Value.cardId == selectedCard.cardId 
                || item.Value.cardId == YPData.userData.helperCardId || item.Value.isTop || item.Value.isFavor))
            {
                count++;
            }
            if (count >= 1)
                break;
        }

        if (count > 0)
            MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.UpgradeMonsterSelectionPage);
        else
        {
            Debug.Log("TEST");
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_RACE_Upgrade), LM.Text(LMConst.DIALOG_UPGRADE_NOMATERIAL));

        }

    }

    public void GoSellCardView()
    {
        // Uses the same filter as ShowSellCardView, so the sell page opens only if it would list
        // at least one card.
        int counrt = 0;
        var userData = YPData.userData;
        foreach (var item in userData.cardDic)
        {
            if (!(item.Value.isHelperCard || item.Value.isUsing || item.Value.cardId == YPData.userData.helperCardId
               || item.Value.isTop || item.Value.isFavor || materialDic.ContainsValue(item.Key)))
            {
                counrt++;
            }
        }
        if (counrt > 0)
            MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.SellCardPage);
        else
        {
            NoCardCanSell();
        }
    }

    #region Card Amplify Function
    public void ShowAmplify(List<int> _list = null)
    {
        // Switches the shared bottom bar into amplify mode. It reuses the sell widgets but hides
        // the coin icon, and confirmSellCardBtn becomes the amplify confirm button.
        goMidBottomBtnHolder.transform.localPosition = new Vector3(-23f, -18f, 0f);

        sellCardPageBtn.gameObject.SetActive(false); //關掉Sell card
        handbookPageBtn.gameObject.SetActive(false); //關掉Handbook
        AddSpaceButtonToggle(false); //關掉增加卡片位置
        goCardCountHolder.SetActive(false);
        handbookLock.gameObject.SetActive(false);
        sptCoinIcon.gameObject.SetActive(false);

        confirmSellCardBtn.gameObject.SetActive(true);
        goSellCardHolder.SetActive(true);
        
        handbookPageBtn.uiLabel.gameObject.SetActive(false);
        confirmSellCardBtn.uiLabel.gameObject.SetActive(true);

        // Enabled even with nothing selected. ConfirmAmplifySelectedCard passes an empty list in
        // that case.
        confirmSellCardBtn.Init(GameTools.CreateCallback(() => ConfirmAmplifySelectedCard()), LM.Text(LMConst.LABEL_AMPLIFY_SELECT));
        confirmSellCardBtn.isEnable = true;
        
        leftBtnLabel2.text = LM.Text(LMConst.LABEL_AMPLIFYPOINT) + ": 0";
        leftBtnLabel2.fontSize = 20;
        leftBtnLabel2.width = 120;

        //Reset material part: update card count label & material selection
        UpdateCardCountLabel();
        AmplifyReset(_list);
    }
    public void AmplifyReset(List<int> _list)
    {
        // Copies the incoming list so later taps do not change the caller's list. Null or empty
        // starts a fresh selection.
        if(_list != null && _list.Count > 0 )
        {
            amplifyCardIdList = new List<int>(_list);
        }
        else
        {
            amplifyCardIdList = new List<int>();
        }

        if (amplifyCardIdList.Count > 0)
        {
            confirmSellCardBtn.uiLabel.text = LM.Text(LMConst.LABEL_AMPLIFY_SELECT) + "(" + amplifyCardIdList.Count + ")";
        }
        else
        {
            confirmSellCardBtn.uiLabel.text = LM.Text(LMConst.LABEL_AMPLIFY_SELECT);
        }

		// The point total comes from AmplificationUI. It shows 0 when that UI is not present.
		int accPoint = AmplificationUI.GetInstance () != null ? AmplificationUI.GetInstance ().GetTotalAmplifyPoint (selectedCard, amplifyCardIdList) : 0;
        leftBtnLabel2.text = LM.Text(LMConst.LABEL_AMPLIFYPOINT) + ": " + PublicString.ToCommaString(accPoint);

        GetAmplifyMaterialList();
    }
    public void GetAmplifyMaterialList()
    {
        //Create card button list
        var userData = YPData.userData;
        var dataList = new List<CardButtonData>();
        foreach (var item in userData.cardDic)
        {
            if (!(item.Value.isHelperCard || item.Value.isUsing || item.Value.cardId == YPData.userData.helperCardId
                || item.Value.isTop || item.Value.isFavor || materialDic.ContainsValue(item.Key)))
            {
                // Beyond the usual protection filter, AmplificationUI must accept the card as a
                // material. Without that UI the grid is empty.
                if (AmplificationUI.GetInstance() != null && AmplificationUI.GetInstance().IsAmplifyMaterial(item.Value))
                {
                    var data = new CardButtonData(item.Value, false);
                    dataList.Add(data);
                }
            }
        }
        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, cardList: dataList);
        CardGridController.GetInstance().gridView.Refresh();
    }
    public void SelectCardInAmplify(Card card)
    {
        // Tapping toggles: a listed card is removed, and a new one is appended unless the limit is
        // reached.
        if (amplifyCardIdList.Contains(card.cardId))
        {
            int index = amplifyCardIdList.FindIndex(id => id == card.cardId);
            amplifyCardIdList.RemoveAt(index);
        }
        else
        {
            // At the limit the tap returns early, so no labels change and the grid is not
            // refreshed.
            if (amplifyCardIdList.Count >= amplifyCountLimit)
                return;
            amplifyCardIdList.Add(card.cardId);
        }

		int accPoint = AmplificationUI.GetInstance () != null ? AmplificationUI.GetInstance ().GetTotalAmplifyPoint (selectedCard, amplifyCardIdList) : 0;
        leftBtnLabel2.text = LM.Text(LMConst.LABEL_AMPLIFYPOINT) + ": " + PublicString.ToCommaString(accPoint);

        leftBtnLabel2.fontSize = 20;
        leftBtnLabel2.width = 120;
        if (amplifyCardIdList.Count > 0)
        {
            confirmSellCardBtn.uiLabel.text = LM.Text(LMConst.LABEL_AMPLIFY_SELECT) + "(" + amplifyCardIdList.Count + ")";
        }
        else
        {
            confirmSellCardBtn.uiLabel.text = LM.Text(LMConst.LABEL_AMPLIFY_SELECT);
        }

        // Refresh(false) redraws selection marks without rebuilding the list.
        CardGridController.GetInstance().gridView.Refresh(false);
    }
    void ConfirmAmplifySelectedCard()
    {
        if (AmplificationUI.GetInstance() != null)
        {
            // Hands the chosen ids to AmplificationUI, then returns to its page. If the UI is
            // missing, the tap does nothing.
            AmplificationUI.GetInstance().SetMaterialList(amplifyCardIdList);
            AmplificationUI.GetInstance().BackFromMaterialSelection();
        }
    }
    #endregion
    #region Sell Card Function
    public void ShowSellCardView()
    {
        goMidBottomBtnHolder.transform.localPosition = new Vector3(-23f, -18f, 0f);

        sellCardPageBtn.gameObject.SetActive(false); //關掉Sell card
        handbookPageBtn.gameObject.SetActive(false); //關掉Handbook
        AddSpaceButtonToggle(false); //關掉增加卡片位置
        goCardCountHolder.SetActive(false);
        handbookLock.gameObject.SetActive(false);
        sptCoinIcon.gameObject.SetActive(true);

        confirmSellCardBtn.gameObject.SetActive(true);
        goSellCardHolder.SetActive(true);
        
        handbookPageBtn.uiLabel.gameObject.SetActive(false);
        confirmSellCardBtn.uiLabel.gameObject.SetActive(true);

        confirmSellCardBtn.Init(GameTools.CreateCallback(() => ConfirmSellCard()), LM.Text(LMConst.DIALOG_CONFIRM_SELL));
        // Starts disabled; SelectCardInSellCardView enables it once a card is picked.
        confirmSellCardBtn.isEnable = false;
        
        leftBtnLabel2.text = "0";
        leftBtnLabel2.fontSize = 24;
        leftBtnLabel2.width = 100;

        UpdateCardCountLabel();

        // Clears any previous sell selection so the new view starts at 0 coins.
        removeCardIdList.Clear();

        var userData = YPData.userData;
        var dataList = new List<CardButtonData>();
        foreach (var item in userData.cardDic)
        {
            if (!(item.Value.isHelperCard || item.Value.isUsing || item.Value.cardId == YPData.userData.helperCardId
               || item.Value.isTop || item.Value.isFavor || materialDic.ContainsValue(item.Key)))
            {
                var data = new CardButtonData(item.Value, false);
                dataList.Add(data);
            }
        }
        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, cardList: dataList);
    }

    public void SelectCardInSellCardView(Card card)
    {
        if (removeCardIdList.Contains(card.cardId))
        {
            int index = removeCardIdList.FindIndex(id => id == card.cardId);
            removeCardIdList.RemoveAt(index);
        }
        else
        {
            // At most ten cards per sale. An eleventh tap returns before any label or grid update.
            if (removeCardIdList.Count >= 10)
                return;
            removeCardIdList.Add(card.cardId);
        }

        // The total is recomputed from scratch on every tap, for example 100 + 250 + 50 = 400 for
        // three cards. This keeps it correct after removals.
        sellCoin = 0;
        for (int i = 0; i < removeCardIdList.Count; i++)
        {
            sellCoin += YPData.userData.cardDic[removeCardIdList[i]].sellCoin;
        }
        leftBtnLabel2.text = PublicString.ToCommaString(sellCoin);
        leftBtnLabel2.fontSize = 24;
        leftBtnLabel2.width = 100;
        if (removeCardIdList.Count > 0)
        {
            confirmSellCardBtn.isEnable = true;
            confirmSellCardBtn.uiLabel.text = LM.Text(LMConst.DIALOG_CONFIRM_SELL) + "(" + removeCardIdList.Count + ")";
        }
        else
        {
            confirmSellCardBtn.isEnable = false;
            confirmSellCardBtn.uiLabel.text = LM.Text(LMConst.DIALOG_CONFIRM_SELL);
        }

        CardGridController.GetInstance().gridView.Refresh(false);
    }
    
    public void ConfirmSellCard()
    {
        // A confirm with nothing picked only shows a message.
        if (removeCardIdList.Count == 0)
        {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_SELL), LM.Text(LMConst.DIALOG_SELECT_CARD));
            return;
        }

        bool isShowWarn = false;
        List<int> monsterIdList = new List<int>();

        for (var i = 0; i < removeCardIdList.Count; i++)
        {
            monsterIdList.Add(YPData.userData.cardDic[removeCardIdList[i]].monsterId);
            // The warning flag is set if any sold card is four stars or more and its monster is
            // not in _sellNoWarnList.
            if (YPData.userData.cardDic[removeCardIdList[i]].monster.star >= 4 && !_sellNoWarnList.Contains(YPData.userData.cardDic[removeCardIdList[i]].monsterId))
            {
                isShowWarn = true;
            }
        }


        // The dialog shows current gold and gold after the sale. The request is sent only from its
        // confirm callback.
        DialogManager.GetInstance().ShowDecomposeDialog(monsterIdList, YPData.userData.gold, YPData.userData.gold + sellCoin, isShowWarn, GameTools.CreateCallback( () =>
        {
            blockerForSellCard.SetActive(true);
            APICallHelper.SellCard(removeCardIdList.ToArray(),
                                    (rtnData) => 
                                    {
                                        // The success path hides the blocker, logs the sold
                                        // monster ids, then updates local state in SellCardAction.
                                        blockerForSellCard.SetActive(false);
										AnalyticsManager.CardSellLog(monsterIdList);
                                        SellCardAction();
                                    },
                                   (baseData) =>
                                    {
                                        DialogManager.GetInstance().CloseDialog();
                                        blockerForSellCard.SetActive(false);
                                        return false;
                                    }
                );
        }));
        
    }
    /// <summary>
    /// 收到伺服器訊息後,執行賣卡的動作
    /// </summary>
    public void SellCardAction()
    {
        // Drops sold ids from newCardList so they are no longer flagged as new.
        for (int i=0; i<removeCardIdList.Count; i++)
        {
            if (YPData.userData.newCardList.Contains(removeCardIdList[i]))
                YPData.userData.newCardList.Remove(removeCardIdList[i]);
        }

        // Cleared before the grid rebuild, so nothing shows as selected afterwards.
        removeCardIdList.Clear();
        MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();

        var userData = YPData.userData;
        var dataList = new List<CardButtonData>();
        // The grid is rebuilt from cardDic. Sold cards disappear only if cardDic no longer holds
        // them by this point.
        foreach (var item in userData.cardDic)
        {
            if (!(item.Value.isHelperCard || item.Value.isUsing || item.Value.cardId == YPData.userData.helperCardId
               || item.Value.isTop || item.Value.isFavor || materialDic.ContainsValue(item.Key)))
            {
                var data = new CardButtonData(item.Value, false);
                dataList.Add(data);
            }
        }
        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, cardList: dataList);
        CardGridController.GetInstance().gridView.Refresh();
        CardGridController.GetInstance().gridView.RestrictGridView();
        leftBtnLabel2.text = "0";
        confirmSellCardBtn.uiLabel.text = LM.Text(LMConst.DIALOG_CONFIRM_SELL);
        UpdateCardCountLabel();

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.SellCard);
        Live2DManager.GetInstance().PlayL2DExpression("cry", L2DExpressionColor.Blue);

        // When nothing sellable remains, the player is sent to the team page through
        // NoCardCanSell.
        if(dataList.Count == 0)
        {
            NoCardCanSell();
        }
    }
    public void NoCardCanSell()
    {
        // Single-button dialog whose callback moves the middle content to TeamPage.
        DialogManager.GetInstance().ShowMessageDialog
                (
                    LM.Text(LMConst.LABEL_SELL),
                    LM.Text(LMConst.DIALOG_UPGRADE_NOCARDSELL),
                    GameTools.CreateCallback(() => 
                    {
                        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.TeamPage);
                    }), 
                    null,
                    DialogButtonType.OneButton
                );
    }
    #endregion
    #region Upgrade Function
    public void InitUpgradeGridView()
    {
        var userData = YPData.userData;
        var dataList = new List<CardButtonData>();
        foreach(var item in userData.cardDic)
        {
            // Excludes selectedCard and protected cards. Cards already in materialDic stay listed
            // so tapping them again removes them.
            if (!(item.Value.isHelperCard || item.Value.isUsing || item.Value.cardId == selectedCard.cardId 
                || item.Value.isTop || item.Value.cardId == YPData.userData.helperCardId || item.Value.isFavor))
            {
                var data = new CardButtonData(item.Value, false);
                dataList.Add(data);
            }
        }

        UpdateCardCountLabel();

        //Create card button list
        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, cardList: dataList);
        CardGridController.GetInstance().gridView.Refresh();
    }
    public void SelectMaterial(Card card)
    {
        // Tapping toggles. A card already in a slot is removed by value; otherwise it goes into
        // the lowest free slot from 0 to 4. With slots 0 and 2 filled, the new card lands in slot
        // 1. With all five filled nothing is added.
        if (materialDic.ContainsValue(card.cardId))
        {
            int index = materialDic.FirstOrDefaultKey((key, value) => value == card.cardId);
            materialDic.Remove(index);
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                if (!materialDic.ContainsKey(i))
                {
                    materialDic.Add(i, card.cardId);
                    break;
                }
            }
        }
        CardGridController.GetInstance().gridView.Refresh(false);
        // Recomputes EXP, cost, stats and the bottom bar for the new material set.
        _SetData();
    }
    public void SelectSingleMaterial(CardButtonData data)
    {
        // Remove empties the target slot. Any other choice replaces whatever the slot held.
        if(data.type == CardButtonType.Remove)
        {
            if (materialDic.ContainsKey(selectedMatIndex))
            {
                materialDic.Remove(selectedMatIndex);
            }
        }
        else
        {
            if (materialDic.ContainsKey(selectedMatIndex))
            {
                materialDic.Remove(selectedMatIndex);
            }

            materialDic.Add(selectedMatIndex, data.card.cardId);
        }
        
        
        // Returns to the upgrade page after the slot changes.
        MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
    }
    public void ConfirmUpgrade()
    {
        // Checks run in order: no materials, then not enough gold, then rare materials. Only the
        // first failing check shows a dialog.
        if (materialDic.Count == 0)
        {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_ENHANCEMENT), LM.Text(LMConst.DIALOG_SELECT_CARD), null, null, DialogButtonType.OneButton);
            return;
        }

        if (YPData.userData.gold < mergeCoin)
        {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_ENHANCEMENT), LM.Text(LMConst.ERROR_NT_ENOUGH_COIN), null, null, DialogButtonType.OneButton);
            return;
        }
            

        // The first material of four stars or more whose monster is not exempt opens a two-button
        // warning. Its confirm runs FinalConfirmUpgrade. The return stops a second dialog or a
        // direct upgrade.
        foreach (var item in materialDic)
        {
            var material = YPData.userData.cardDic[item.Value];
            if (material.monster.star >= 4 && !_upgradeNoWarnList.Contains(material.monsterId))
            {
                DialogManager.GetInstance().ShowMessageDialog
                 (
                     LM.Text(LMConst.LABEL_ENHANCEMENT),
                     LM.Text(LMConst.DIALOG_SELL_WARN),
                     GameTools.CreateCallback(FinalConfirmUpgrade),
                     null,
                     DialogButtonType.TwoButtons
                 );
                return;
            }
        }

        FinalConfirmUpgrade();
    }
    public void FinalConfirmUpgrade()
    {
        // Blocks input, then fades a mask from 0 to 0.7 alpha. The server call starts only when
        // the fade completes.
        UpgradeAnimationStart();

        upgradeAnimation.mask.alpha = 0;
        upgradeAnimation.mask.gameObject.SetActive(true);
        upgradeAnimation.BackupBottomPanelInfo();
        upgradeAnimation.DimTheConfirmBut();
        AnimationHelper.FadeUIWidget(upgradeAnimation.mask,
            0, 0.7f,
            AnimationTime.SpawnEnemyEffectDuration,
            0,
            EaseType.Default,
            GameTools.CreateCallback(() => StartCoroutine(_GoUpgardeNow())));
    }
    IEnumerator _GoUpgardeNow()
    {
        // Snapshot of material ids taken before the wait, so the request uses the set chosen at
        // confirm time.
        List<int> materialList = materialDic.ValueToList();
        yield return CoroutineReturnHelper.shortWaitLDFI;

        // This local copy hides the upgradeCard field and holds the card's state before the merge.
        Card upgradeCard = YPData.userData.cardDic[selectedCard.cardId].getCopy();

        APICallHelper.UpgradeMerge(selectedCard.cardId, materialList.ToArray(), (rtnData) =>
        {
            UpgradeResultType upgradeType = rtnData.mergeResult;

            // Applies only the EXP gained to the old copy to get levelled stats. For example, 5200
            // - 4000 = 1200 EXP.
            int expOffset = rtnData.resultCard.exp - upgradeCard.exp;

            upgradeCard = upgradeCard.CreateCardWithExpOffset(expOffset);

            // Skill level and EXP are read from cardDic, not from rtnData.resultCard.
            upgradeCard.activeSkillLevel = YPData.userData.cardDic[selectedCard.cardId].activeSkillLevel;
            upgradeCard.activeSkillExp = YPData.userData.cardDic[selectedCard.cardId].activeSkillExp;
            UpgradeResult(upgradeCard, upgradeType);

            //試著重新抓Helper
            MenuSceneSingleton<MenuMainController>.GetInstance().ChangeHelperButton();

            //Refresh data
            MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();

            MenuSceneSingleton<MenuMainController>.GetInstance().isChangeHelper = false;
        });
    }
    /// <summary>
    /// Stores the result in the field so UpgradeAnimation plays from tempCard to the server result.
    /// </summary>
    public void UpgradeResult(Card resultCard, UpgradeResultType upgradeType)
    {
        upgradeCard = resultCard;
        this.UpgradeAnimation(upgradeType);
    }
    public void UpgradeAnimation(UpgradeResultType upgradeType)
    {
        // Passes the before card, the after card and the previewed EXP, plus the result type from
        // the server.
        upgradeAnimation.Play(tempCard, upgradeCard, mergeExp, upgradeType);
    }

    public void UpgradeAnimationStart()
    {
        if(blocker != null)
        {
            blocker.SetActive(true);
        }
    }

    public void UpgradeAnimationFinish()
    {
        if (blocker != null)
        {
            blocker.SetActive(false);
        }
    }

    #endregion Upgrade Function

    #region Evol Function
    /// <summary>
    /// Load Evolution Page
    /// </summary>
    public void LoadEvolMonsterPage()
    {
        // Localizes captions on both stat panels by path: A is the current card and B is the
        // evolved form. Missing panels are skipped.
        GameObject MiddlePanel = GameObject.Find("UI/UI Root/MiddlePanel/EvolvePanel");
        if(MiddlePanel != null)
        {
            Transform A = MiddlePanel.transform.PathChild("Holder", "EvolveTargetHolder", "TargetStatusInfo");
            Transform B = MiddlePanel.transform.PathChild("Holder", "BottomPart", "EvolvedMonHolder", "TargetStatusInfo");
            string style = LM.Text(LMConst.LABEL_COST);
            B.PathComponent<UILabel>("TeamCost", "AttackLabel").text = style;
            A.PathComponent<UILabel>("TeamCost", "AttackLabel").text = style;

            style = LM.Text(LMConst.CHRDIALOG_SKILL_LV);
            B.PathComponent<UILabel>("Skill", "RecoverLabel").text = style;
            A.PathComponent<UILabel>("Skill", "RecoverLabel").text = style;

            style = LM.Text(LMConst.CHRDIALOG_HP);
            B.PathComponent<UILabel>("Life", "LifeLabel").text = style;
            A.PathComponent<UILabel>("Life", "LifeLabel").text = style;

            style = LM.Text(LMConst.CHRDIALOG_ATK);
            A.PathComponent<UILabel>("Attack", "AttackLabel").text = style;
            B.PathComponent<UILabel>("Attack", "AttackLabel").text = style;

            style = LM.Text(LMConst.CHRDIALOG_REV); ;
            A.PathComponent<UILabel>("Recover", "RecoverLabel").text = style;
            B.PathComponent<UILabel>("Recover", "RecoverLabel").text = style;
        }

        isEvol = false;
        cardEvolCoinLabel.text = PublicString.ToCommaString(selectedCard.evolCoin);

        // The preview is a fresh card of the evolved monster that carries the current skill level
        // and EXP. Its level and stats are that fresh card's own values.
        evolCard = new Card(Monster.CreateWithId(selectedCard.monster.evolveMonsterId));
        evolCard.activeSkillLevel = selectedCard.activeSkillLevel;
        evolCard.activeSkillExp = selectedCard.activeSkillExp;

        be4EvolId = selectedCard.monsterId;

        // Counts required copies per monster id. For example, evolutionRule [12, 12, 30] gives
        // {12: 2, 30: 1}.
        materialCount = new Dictionary<int, int>();
        for (int i = 0; i < selectedCard.monster.evolutionRule.Count; i++)
        {
            int id = selectedCard.monster.evolutionRule[i];
            if (!materialCount.ContainsKey(id))
                materialCount[id] = 0;
            materialCount[id]++;
        }

        evolMaterialList = new List<Card>();

        var materialOwnedCount = new Dictionary<int, int>();
        foreach (var kvp in materialCount)
        {

            //collect the cards owned by the user and are suitable to be material of the target monster
            var materialCandidates = YPData.userData.cardDic.ValueToList().Where(value => value.monsterId == kvp.Key && !value.isFavor && !value.isTop && !value.isUsing);

            // Removes the card being evolved, which matters when the rule requires copies of its
            // own monster.
            if (materialCandidates.Contains(selectedCard))
                materialCandidates.Remove(selectedCard);

            //sort the materialCandidates
            materialCandidates.Sort(
                (x, y) => //important can use when to compare over 2 types (ex: isHelperCard and exp), from the lower bit to higher
                (x.isHelperCard.CompareTo(y.isHelperCard) * (1 << 4))
                + (x.isUsing.CompareTo(y.isUsing) * (1 << 3))
                + (x.isTop.CompareTo(y.isTop) * (1 << 2))
                + (x.isFavor.CompareTo(y.isFavor) * (1 << 1))
                + (x.exp.CompareTo(y.exp) * (1 << 0))
            );

            // Owned count is taken before trimming so the button label can show everything owned.
            var ownerCount = materialCandidates.Count;

            // Takes the smaller of the need and the owned count. For example, with 2 needed and 5
            // owned, the two lowest-ranked cards are kept.
            var needCount = materialCandidates.Count > kvp.Value ? kvp.Value : materialCandidates.Count; //calculate count to take

            materialCandidates.RemoveRange(needCount, materialCandidates.Count - needCount);
            materialOwnedCount[kvp.Key] = ownerCount;

            //add the selected card into the list
            evolMaterialList.AddRange(materialCandidates);
        }



        // Takes five pooled buttons and appends them. MoveOutEvolMonsterPage must return and clear
        // them before the next load, or indices 0 to 4 would point at old buttons.
        for (int i = 0; i < 5; i++)
        {
            var obj = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject((int)ObjectPoolSet.CardButton, evolMaterialHolderList[i]);
            var cardButton = obj.GetComponent<CardButton>();
            evolMaterialBtnList.Add(cardButton);
        }

        int hasCount = 0;

        // One button per distinct material monster, not per copy. {12: 2, 30: 1} fills two
        // buttons.
        foreach (var material in materialCount)
        {
            var id = material.Key;
            Card card = null;
            bool isOwn = false;
            // Counts as owned only with enough copies. Then it shows the first chosen card;
            // otherwise it shows a dimmed placeholder of that monster.
            if (materialOwnedCount.ContainsKey(id) && materialOwnedCount[id] >= material.Value)
            {
                card = evolMaterialList.Find(c => c.monsterId == id);
                isOwn = true;
            }
            else
            {
                card = new Card(Monster.CreateWithId(id));
                isOwn = false;
            }

            CardButton cardButton = evolMaterialBtnList[hasCount];
            var cardData = new CardButtonData(card, false);
            cardButton.Init(cardData);
            // Shows owned against required, such as "1/2". materialOwnedCount has every key
            // because the earlier loop filled one entry per required monster.
            cardButton.levelLabel.text = LM.Text(LMConst.LABEL_OWN) + " " + materialOwnedCount[card.monsterId] + "/" + materialCount[card.monsterId];

            if (!isOwn)
            {
                cardButton.SetIconColor(PublicColor.CardIconDim);
            }
            else
            {
                cardButton.SetIconColor(PublicColor.DefaultColor);
            }
            hasCount++;
        }

        // Any holders beyond the distinct material count get Empty buttons.
        for (; hasCount < evolMaterialHolderList.Count; hasCount++)
        {
            var cardButton = evolMaterialBtnList[hasCount];
            var cardData = new CardButtonData();
            cardData.type = CardButtonType.Empty;
            cardButton.Init(cardData);
        }


        isReadyToEvol = true;

        // The candidate filter already drops top, favorite and in-use cards, so only isHelperCard
        // can clear the flag here.
        for (int i = 0; i < evolMaterialList.Count; i++)
        {
            if (evolMaterialList[i].isTop || evolMaterialList[i].isFavor || evolMaterialList[i].isUsing || evolMaterialList[i].isHelperCard)
            {
                Debug.Log("evolMaterialList[i] == " + evolMaterialList[i].cardId);
                isReadyToEvol = false;
            }
        }

        Debug.Log("isReadyToEvol == " + isReadyToEvol);

        var obj3 = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject((int)ObjectPoolSet.CardButton, cardAHolder);
        cardAButton = obj3.GetComponent<CardButton>();
        cardAButton.Init(new CardButtonData(selectedCard, false), null, false, true, false);
        cardAButton.SetIconColor(PublicColor.DefaultColor);
        // Prefixes the monster number in grey ahead of the card name.
        cardANameLabel.text = "[B0B0B0]No." + selectedCard.monsterId + "[-] " + selectedCard.name;
        cardALvLabel.text = selectedCard.level == selectedCard.maxLevel ? LM.Text(LMConst.LABEL_MAX) : selectedCard.level.ToString();
        cardATeamCostLabel.text = selectedCard.teamSize.ToString();
        cardASkillLvLabel.text = selectedCard.activeSkillLevel.ToString();
        cardAHpLabel.text = PublicString.ToCommaString(selectedCard.hp);
        cardAAtkLabel.text = PublicString.ToCommaString(selectedCard.attack);
        cardARecLabel.text = PublicString.ToCommaString(selectedCard.recover);

        cardBNameLabel.text = "[B0B0B0]No." + evolCard.monsterId + "[-] " + evolCard.name;
        cardBLvLabel.text = evolCard.level == evolCard.maxLevel ? "MAX" : evolCard.level.ToString();
        cardBTeamCostLabel.text = evolCard.teamSize.ToString();
        cardBSkillLvLabel.text = evolCard.activeSkillLevel.ToString();
        cardBHpLabel.text = PublicString.ToCommaString(evolCard.hp);
        cardBAtkLabel.text = PublicString.ToCommaString(evolCard.attack);
        cardBRecLabel.text = PublicString.ToCommaString(evolCard.recover);

        // A card below max level tweens its level towards red as a warning. At max it is set to
        // plain white.
        if (selectedCard.level == selectedCard.maxLevel)
        {
            cardALvLabel.isTween = false;
            cardALvLabel.to = Color.white;
            cardALvLabel.color = Color.white;
        }
        else
        {
            cardALvLabel.isTween = true;
            cardALvLabel.to = Color.red;
        }

        cardBLvLabel.isTween = true;
        cardBLvLabel.to = Color.green;

        cardBTeamCostLabel.isTween = true;
        cardBTeamCostLabel.to = Color.green;

        cardBSkillLvLabel.isTween = true;
        cardBSkillLvLabel.to = Color.green;

        cardBHpLabel.isTween = true;
        cardBHpLabel.to = Color.green;

        cardBAtkLabel.isTween = true;
        cardBAtkLabel.to = Color.green;

        cardBRecLabel.isTween = true;
        cardBRecLabel.to = Color.green;

        var obj4 = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject((int)ObjectPoolSet.CardButton, cardBHolder);
        Debug.Log("POS == " + obj4.gameObject.transform.localPosition);
        cardBButton = obj4.GetComponent<CardButton>();
        cardBButton.Init(new CardButtonData(evolCard, false), null, false, true, false);
        cardBButton.SetIconColor(PublicColor.DefaultColor);

        Debug.Log("Target Card Id == " + selectedCard.cardId);
        string yy = string.Empty;
        for (int i = 0; i < evolMaterialList.Count; i++)
        {
            yy += evolMaterialList[i].cardId;
            yy += " ";
        }
        Debug.Log("Material Card Id == " + yy);

        confirmEvolBtn.Init(GameTools.CreateCallback(ConfirmEvol), LM.Text(LMConst.LABEL_EVOLVE));
        confirmEvolBtn.isEnable = true;
        confirmEvolBtn.uiSpriteArr[0].color = PublicColor.DefaultColor;
        var label = confirmEvolBtn.uiLabel as MHLabel;
        label.isTween = false;

        // Only the first failing condition sets the button text: not max level, then missing
        // materials, then not enough gold.
        if (selectedCard.level != selectedCard.maxLevel)
        {
            confirmEvolBtn.isEnable = false;
            confirmEvolBtn.uiSpriteArr[0].color = PublicColor.Dim;
            label.text = LM.Text(LMConst.ERROR_CARD_NOT_MAX);
            label.isTween = true;
        }
        else
        if (evolMaterialList.Count < selectedCard.monster.evolutionRule.Count || !isReadyToEvol)
        {
            confirmEvolBtn.isEnable = false;
            confirmEvolBtn.uiSpriteArr[0].color = PublicColor.Dim;
            label.text = LM.Text(LMConst.ERROR_NT_ENOUGH_MATERIAL);
            label.isTween = true;
        }
        else if (YPData.userData.gold < selectedCard.evolCoin)
        {
            confirmEvolBtn.isEnable = false;
            confirmEvolBtn.uiSpriteArr[0].color = PublicColor.Dim;
            label.text = LM.Text(LMConst.ERROR_NT_ENOUGH_COIN);
            label.isTween = true;
        }
    }

    public void MoveOutEvolMonsterPage2()
    {
    }

    public void MoveOutEvolMonsterPage()
    {
        // Returns every pooled button taken in LoadEvolMonsterPage and clears the list for the
        // next load.
        for (int i = 0; i < evolMaterialBtnList.Count; i++)
        {
            MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(evolMaterialBtnList[i].gameObject, (int)ObjectPoolSet.CardButton, true);
        }
        evolMaterialBtnList.Clear();

        MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(cardAButton.gameObject, (int)ObjectPoolSet.CardButton, true);
        MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(cardBButton.gameObject, (int)ObjectPoolSet.CardButton, true);
    }

    public void ConfirmEvol()
    {
        // Starts in single mode. Only the dialog's second button switches to multi.
        isMultipleEvol = false;

        // These checks repeat the button's disabled states, each with its own message, in a
        // different order: gold, material count, readiness, level.
        if (YPData.userData.gold < selectedCard.evolCoin)
        {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_EVOLUTION), LM.Text(LMConst.ERROR_NT_ENOUGH_COIN), null, null, DialogButtonType.OneButton);
            return;
        }

        if (evolMaterialList.Count < selectedCard.monster.evolutionRule.Count)
        {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_EVOLUTION), LM.Text(LMConst.ERROR_NT_ENOUGH_MATERIAL), null, null, DialogButtonType.OneButton);
            return;
        }

        if(!isReadyToEvol)
        {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_EVOLUTION), LM.Text(LMConst.ERROR_NT_ENOUGH_MATERIAL), null, null, DialogButtonType.OneButton);
            return;
        }

        if (selectedCard.level != selectedCard.maxLevel)
        {
            DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_EVOLUTION), LM.Text(LMConst.ERROR_CARD_NOT_MAX), null, null, DialogButtonType.OneButton);
            return;
        }

        // Only RacialType.Upgrade cards are offered multi-evolution.
        if (selectedCard.race == RacialType.Upgrade)
        {
            MulitpleEvolCount();
            if (isMultipleEvol)
            {
                // Both dialog choices set isEvol and go to TeamPage. They differ only in
                // isMultipleEvol, which EvolAPI reads when it runs.
                SimpleCallback btn1 = GameTools.CreateCallback(() =>
                {
                    isMultipleEvol = false;
                    isEvol = true;
                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.TeamPage);
                }
                );

                SimpleCallback btn2 = GameTools.CreateCallback(() =>
                {
                    isMultipleEvol = true;
                    isEvol = true;
                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.TeamPage);
                }
                );

                // The dialog's two choices show "1" and the number of planned targets.
                DialogManager.GetInstance().ShowMessageDialog3Btn(LM.Text(LMConst.LABEL_EVOLVE_COMPOUND), LM.Text(LMConst.DIALOG_MUTI_EVOLVE), btn1, btn2, null,
                    "1 " + LM.Text(LMConst.LABEL_HERO),
                    multipleTargetArr.Length + " " + LM.Text(LMConst.LABEL_HEROES));
                return;
            }
        }
        isEvol = true;
        MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(GamePage.TeamPage);
    }

    /// <summary>
    /// Decides whether several copies of selectedCard can evolve at once. It fills
    /// multipleTargetArr and multipleMaterialArr when more than one fits. Without copies of its own
    /// monster in the rule, count stays 0, canEvolList stays empty, and the gold loop leaves
    /// finalCount at 1, so isMultipleEvol ends false.
    /// </summary>
    public void MulitpleEvolCount()
    {
        bool isMulti = false;

        //查看玩家全部擁有條件符合的卡片
        List<Card> sameTypeMonsterList = new List<Card>();
        foreach (var item in YPData.userData.cardDic)
        {
            // Collects every copy of the same monster at selectedCard's max level, protected
            // copies included.
            if (item.Value.monsterId == selectedCard.monsterId && item.Value.level == selectedCard.maxLevel)
            {
                sameTypeMonsterList.Add(item.Value);
            }
        }

        // The descending sort puts helper, in-use, top, favorite and high-EXP copies first, so
        // they fill target positions rather than becoming materials. selectedCard is then put back
        // at index 0 as the first target.
        sameTypeMonsterList.Remove(selectedCard);

        sameTypeMonsterList.Sort(
            (x, y) => //important can use when to compare over 2 types (ex: isHelperCard and exp), from the lower bit to higher
            (y.isHelperCard.CompareTo(x.isHelperCard) * (1 << 4))
            + (y.isUsing.CompareTo(x.isUsing) * (1 << 3))
            + (y.isTop.CompareTo(x.isTop) * (1 << 2))
            + (y.isFavor.CompareTo(x.isFavor) * (1 << 1))
            + (y.exp.CompareTo(x.exp) * (1 << 0))
        );

        sameTypeMonsterList.Insert(0, selectedCard);

        for (int i = 0; i < sameTypeMonsterList.Count; i++)
        {
            if (sameTypeMonsterList[i] == selectedCard)
            {
                Debug.Log("i == " + i);
            }
        }


        //計算每個素材各需要幾張
        //計算玩家全部擁有條件符合的卡片夠不夠做素材
        Dictionary<int, int> evoRequireDict = new Dictionary<int, int>();
        // Same counts as materialCount: required copies per material monster.
        for (int i = 0; i < selectedCard.monster.evolutionRule.Count; i++)
        {
            if (!evoRequireDict.ContainsKey(selectedCard.monster.evolutionRule[i]))
            {
                evoRequireDict.Add(selectedCard.monster.evolutionRule[i], 1);
            }
            else
            {
                evoRequireDict[selectedCard.monster.evolutionRule[i]]++;
            }
        }

        int count = 0;

        // Each evolution uses one target plus the required copies of itself. So count =
        // floor(copies / (need + 1)): 7 copies with 2 needed gives 7 / 3 = 2.
        if (evoRequireDict.ContainsKey(selectedCard.monsterId))
        {
            int b = sameTypeMonsterList.Count;
            isMulti = true;
            count = (int)((float)b / (float)(evoRequireDict[selectedCard.monsterId] + 1));
        }


        Debug.Log("count == " + count);
        List<Card> canEvolList = new List<Card>();
        List<Card> selfMaterialList = new List<Card>();
        // Copies from position count onward become self materials if unprotected. The first count
        // entries are reserved as targets.
        for (int i = 0; i < sameTypeMonsterList.Count; i++)
        {
            if (i >= count && !sameTypeMonsterList[i].isTop && !sameTypeMonsterList[i].isFavor && !sameTypeMonsterList[i].isHelperCard && !sameTypeMonsterList[i].isUsing)
            {
                if (sameTypeMonsterList[i] != selectedCard)
                {
                    selfMaterialList.Add(sameTypeMonsterList[i]);
                }
            }
        }

        float f = evoRequireDict.ContainsKey(selectedCard.monsterId) ? (float)selfMaterialList.Count / (float)evoRequireDict[selectedCard.monsterId] : 0f;
        Debug.Log("f == " + f);

        //先塞依次第一個的卡片數，因為沒有全選進最多可以進化幾張估算，A,B都足夠作為第一張的素材，假設算出最多進化次數是2，會錯誤的取前兩張AB素材
        for (int i = 0; i < count; i++)
        {
            canEvolList.Add(sameTypeMonsterList[i]);
        }

        Debug.Log("Can evol == " + sameTypeMonsterList.Count);
        Debug.Log("count == " + count);
        Debug.Log("canEvolList.count == " + canEvolList.Count);
        Debug.Log("selfMaterialList.count == " + selfMaterialList.Count);

        var monsterToUseInMultiEvol = new Dictionary<int, List<Card>>();
        // Builds a pool per required monster. The own monster uses selfMaterialList; other
        // monsters use every unprotected owned copy, at any level.
        foreach (var item in evoRequireDict)
        {
            if(item.Key == selectedCard.monsterId)
            {
                monsterToUseInMultiEvol.Add(item.Key, selfMaterialList);
            }
            else
            {
                var monsterList = new List<Card>();
                foreach (var item2 in YPData.userData.cardDic)
                {
                    if(item2.Value.monsterId == item.Key)
                    {
                        if (!item2.Value.isTop && !item2.Value.isFavor && !item2.Value.isUsing && !item2.Value.isHelperCard)
                        {
                            monsterList.Add(item2.Value);
                        }
                    }
                }

                monsterToUseInMultiEvol.Add(item.Key, monsterList);
            }
        }


        int finalCount = isMulti ? count : canEvolList.Count;
        foreach (var item in evoRequireDict)
        {
            // Each pool allows floor(pool / need) evolutions, and the smallest pool limits the
            // total. For example, a self pool of 4 with need 2 gives 2, and a pool of 3 with need
            // 1 gives 3, so the total is 2.
            int c = (int)((float)monsterToUseInMultiEvol[item.Key].Count / (float)item.Value);
            Debug.Log("1: MonsterId == " + item.Key + " Count == " + monsterToUseInMultiEvol[item.Key].Count +" c == " + c);
            if (c < finalCount)
            {
                finalCount = c;
            }
        }

        // Lowers the count to what gold covers, never below 1. With evolCoin 500, gold 1200 and 3
        // possible: 2 × 500 fits, 3 × 500 does not, so 2.
        int A = 1;
        while (A < finalCount)
        {
            if (((A + 1) * selectedCard.evolCoin) <= YPData.userData.gold)
            {
                A++;
            }
            else
            {
                break;
            }
        }

        finalCount = A;
        Debug.Log("finalCount == " + finalCount);

        if (finalCount > 1)
        {
            isMultipleEvol = true;
            //目標卡片選擇
            if (canEvolList.Count > finalCount)
            {
                // Keeps only as many targets as will be evolved.
                canEvolList.RemoveRange(finalCount, canEvolList.Count - finalCount);
            }

            multipleTargetArr = new int[canEvolList.Count];
            for (int i = 0; i < canEvolList.Count; i++)
            {
                multipleTargetArr[i] = canEvolList[i].cardId;
            }

            //剩下的素材依次每次的需求數從List中移除
            foreach (var item in evoRequireDict)
            {
                // Pools larger than needed are sorted by ascending EXP and cut to need × count, so
                // the lowest-EXP cards are used.
                int totalNeed = item.Value * finalCount;
                Debug.Log("need == " + totalNeed);
                if (totalNeed < monsterToUseInMultiEvol[item.Key].Count)
                {
                    monsterToUseInMultiEvol[item.Key].Sort(
                            (x, y) =>
                            x.exp.CompareTo(y.exp)
                        );

                    int removeCount = monsterToUseInMultiEvol[item.Key].Count - totalNeed;
                    monsterToUseInMultiEvol[item.Key].RemoveRange(totalNeed, removeCount);
                }
                Debug.Log("2: MonsterId == " + item.Key + " Count == " + monsterToUseInMultiEvol[item.Key].Count);
            }

            // Each target takes the first need cards from every pool, which are then removed. With
            // {self: 2, 30: 1} and two targets, that gives [s0, s1, m0] and [s2, s3, m1].
            multipleMaterialArr = new int[multipleTargetArr.Length][];
            for (int i = 0; i < multipleMaterialArr.Length; i++)
            {
                List<int> tempList = new List<int>();
                foreach (var item in evoRequireDict)
                {
                    for (int j = 0; j < item.Value; j++)
                    {
                        tempList.Add(monsterToUseInMultiEvol[item.Key][j].cardId);
                    }

                    monsterToUseInMultiEvol[item.Key].RemoveRange(0, item.Value);
                }

                multipleMaterialArr[i] = tempList.ToArray();
            }

        }
        else
        {
            isMultipleEvol = false;
        }
    }

    public void EvolAPI()
    {
        // Runs a request only after ConfirmEvol set isEvol. Otherwise it returns to the previous
        // view.
        if(isEvol)
        {
            
            List<int> materialCardIdList = new List<int>();
            for (int i = 0; i < evolMaterialList.Count; i++)
            {
                materialCardIdList.Add(evolMaterialList[i].cardId);
            }

            if(!isMultipleEvol)
            {
                // Single mode sends one target with the evolMaterialList ids.
                APICallHelper.Evolve(new int[] { selectedCard.cardId }, new int[][] { materialCardIdList.ToArray() }, (rtnData) =>
                 {
                     MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
                     // After UpdateUserData, the result is looked up in cardDic by the returned
                     // cardId. The first result drives the animation.
                     StartCoroutine(StartEvolResult(YPData.userData.cardDic[rtnData.resultCards[0].cardId]));
                 }
                , (rtnData) =>
                {
                    return false;
                }
                );
            }
            else
            {

                APICallHelper.Evolve(multipleTargetArr, multipleMaterialArr, (rtnData) =>
                {
                    MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
                    // Stores how many cards evolved for the summary dialog.
                    multipleResultCount = rtnData.resultCards.Length;
                    StartCoroutine(StartEvolResult(YPData.userData.cardDic[rtnData.resultCards[0].cardId]));
                }
                , (rtnData) =>
                {
                    return false;
                }
                );
            }

           
        }
        else
        {
            MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
        }

        // Cleared right away, before the reply, so a second call sends nothing.
        isEvol = false;
    }


    /// <summary>
    /// Carries the favorite and top flags onto the result object before the animation plays.
    /// </summary>
    public void EvolResult(Card resultCard)
    {
        evolCard = resultCard;

        evolCard.isFavor = selectedCard.isFavor;
        evolCard.isTop = selectedCard.isTop;

        StartCoroutine(MenuSceneSingleton<CardView>.GetInstance()
            .StartPlayEvolAnimation(be4EvolId, evolCard, isMultipleEvol));
    }

    public IEnumerator StartEvolResult(Card resultCard)
    {
        evolCard = resultCard;

        evolCard.isFavor = selectedCard.isFavor;
        evolCard.isTop = selectedCard.isTop;

        // With animations on, it loads one of two battle scene ids depending on kingBossIDList,
        // then the monster prefab, then plays the animation.
        if (YPData.setting.isEvolAnimation)
        {
            if(MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(evolCard.monsterId))
            {
                yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(900));
                yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(900));
            }
            else
            {
                yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(901));
                yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(901));
            }

            yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(evolCard.monsterId));
            yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(evolCard.monsterId));

            yield return StartCoroutine(MenuSceneSingleton<CardView>.GetInstance().StartPlayEvolAnimation(be4EvolId, evolCard, isMultipleEvol));

            yield return CoroutineReturnHelper.shortWait0050;
        }
        else
        {
            // With animations off, a newly collected monster is recorded and still gets the full
            // animation. An already collected one only opens CardView.
            if (!MonsterDB.CheckIsCollected(evolCard.monsterId))
            {
                YPData.userData.collectedMonsterIds.Add(evolCard.monsterId);
                if (MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(evolCard.monsterId))
                {
                    yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(900));
                    yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(900));
                }
                else
                {
                    yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(901));
                    yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(901));
                }

                yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureMonsterPrefabIsReady(evolCard.monsterId));
                yield return StartCoroutine(ResourcesManager.GetInstance().LoadMonsterPrefabToDic(evolCard.monsterId));
               
                yield return StartCoroutine(MenuSceneSingleton<CardView>.GetInstance().StartPlayEvolAnimation(be4EvolId, evolCard, isMultipleEvol));

                yield return CoroutineReturnHelper.shortWait0050;
            }
            else
            {
                // Runs when CardView closes: shows the multi summary if needed, returns to the
                // view, and handles a helper card that changed.
                var cb = new SimpleCallback(() =>
                {
                    if (isMultipleEvol)
                    {
                        string msg;
                        // Fills the multi-evolve message with the result count and the localized
                        // monster name.
                        msg = string.Format(LM.Text(LMConst.DIALOG_MULTI_EVOLVE),
                            multipleResultCount, LM.Text("MonsterName_" + resultCard.monster.id));

                        DialogManager.GetInstance().ShowMessageDialog(LM.Text(LMConst.LABEL_EVOLUTION), msg, null, null, DialogButtonType.OneButton);
                    }
                        

                    MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();

                    if(resultCard.cardId == YPData.userData.helperCardId)
                    {
                        MenuSceneSingleton<MenuMainController>.GetInstance().isChangeHelper = true;
                        MenuSceneSingleton<MenuMainController>.GetInstance().MoveOutChangeHelperCompleted();
                    }
                    else
                    {
                        MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
                    }
                }
                );

                MenuSceneSingleton<CardView>.GetInstance().Init(evolCard, false, closeCallback: cb);

                yield return CoroutineReturnHelper.shortWait0050;
                // Hides the view-move blocker after a short wait so CardView can take input.
                MenuSceneSingleton<MenuController>.GetInstance().moveViewBlock.gameObject.SetActive(false);
            }
        }
    }

    public void EvolAnimation()
    {
        StartCoroutine(_StartEvolAnimation());
    }

    IEnumerator _StartEvolAnimation()
    {
        // Waits out the menu transition before fading the mask and opening the result card.
        yield return CoroutineReturnHelper.shortWait0150;
        yield return new WaitForSeconds(AnimationTime.MenuTransitionMoveOut);
        MenuSceneSingleton<MenuController>.GetInstance().MaskFade(InOrOut.Out);

        MenuSceneSingleton<CardView>.GetInstance().Init(evolCard, false, closeCallback: GameTools.CreateCallback( ()=> 
        {
            MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
        }));
    }

    #endregion Evol Function
    #region Handbook Function
    public void ShowHandbook()
    {
        // Counts only displayable monsters. It becomes the denominator of the "collected / total"
        // label.
        int count = 0;
        goMidBottomBtnHolder.transform.localPosition = new Vector3(90f, -18f, 0f);

        sellCardPageBtn.gameObject.SetActive(false); //關掉Sell card
        handbookPageBtn.gameObject.SetActive(false); //關掉Handbook
        confirmSellCardBtn.gameObject.SetActive(false);
        AddSpaceButtonToggle(false); //關掉增加卡片位置
        handbookLock.gameObject.SetActive(true);

        handbookPageBtn.uiLabel.gameObject.SetActive(false);
        confirmSellCardBtn.uiLabel.gameObject.SetActive(false);
        goSellCardHolder.gameObject.SetActive(false);

        var dataList = new List<CardButtonData>();

        for (int i = 0; i < MonsterDB.monsterIdList.Count; i++)
        {
            CardButtonData data = null;
            Monster monster = Monster.CreateWithId(MonsterDB.monsterIdList[i]);
            if (monster.isDisplay)
            {

                // Appeared monsters show as Collected or Appeared. The rest show as Unknown, but
                // every displayable monster still gets an entry.
                if(MonsterDB.CheckIsAppeared(MonsterDB.monsterIdList[i]))
				{
                    Card card = new Card(monster);
                    data = new CardButtonData(card, false);
                    if (MonsterDB.CheckIsCollected(MonsterDB.monsterIdList[i]))
                    {
                        data.collection = CardButtonData.Collection.Collected;
                    }
                    else
                    {
                        data.collection = CardButtonData.Collection.Appeared;
                    }
                }
                else
				{
                    Card card = new Card(monster);
                    data = new CardButtonData(card, false);
                    data.collection = CardButtonData.Collection.Unknown;
                }

                dataList.Add(data);
                count++;
            }
        }

        Debug.Log("btnDataList == " + dataList.Count);
        Debug.Log("MonsterDB.monsterIdDic == " + MonsterDB.monsterIdList.Count);


        CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, cardList: dataList);
        // The numerator is collectedMonsterIds.Count, for example "120 / 300".
        cardCountLabel.text = YPData.userData.collectedMonsterIds.Count + " / " + count;

    }

    #endregion

    /// <summary>
    /// The two add-space buttons are mutually exclusive: showing this one hides the friend button.
    /// Hiding it leaves the other alone. The recursion stops because the nested call passes false.
    /// </summary>
    public void AddSpaceButtonToggle(bool _true, SimpleCallback _callback = null)
    {
        addSpaceBtn.isEnable = _true;
        addSpaceBtn.gameObject.SetActive(_true);
        if (_true)
        {
            AddFreindSpaceButtonToggle(!_true);
            if (_callback != null)
                addSpaceBtn.Init(_callback);
        }
    }

    /// <summary>
    /// Mirror of AddSpaceButtonToggle. Showing the friend button and its icon hides the card-space
    /// button.
    /// </summary>
    public void AddFreindSpaceButtonToggle(bool _true, SimpleCallback _callback = null)
    {
        addFriendSpaceBtn.isEnable = _true;                 
        addFriendSpaceBtn.gameObject.SetActive(_true);      
        sptFriendCountIcon.gameObject.SetActive(_true);


        if (_true)
        {
            AddSpaceButtonToggle(false);
            if (_callback != null)
                addFriendSpaceBtn.Init(_callback);
        }
    }

    /// <summary>
    /// 教學用判斷get推薦經驗
    /// </summary>
    /// <param name="_monsterId"></param>
    /// <returns></returns>
    public bool IsRecommandExp(int _monsterId)
    {
        // True only for the five listed monster ids.
        if( _monsterId == 172 ||
            _monsterId == 174 ||
            _monsterId == 176 ||
            _monsterId == 178 ||
            _monsterId == 180
            )
        {return true;}

        return false;
    }
    public bool IsRecommandExp2(int _monsterId)
    {
        // True only for this second set of five monster ids.
        if (_monsterId == 212 ||
            _monsterId == 214 ||
            _monsterId == 216 ||
            _monsterId == 218 ||
            _monsterId == 220
            )
        { return true; }

        return false;
    }
}
