/*
 * Shows a popup profile for a monster card in one of three modes: the player's own inventory card,
 * another player's helper card, or the player's own representative helper. It fills the monster
 * stats, the player info labels and a set of action buttons chosen by a layout index. Each Show
 * method resets the shared fields _isInventory, _friendData and _helperBtnData first, because
 * SetMonsterInfo and SetPlayerInfo read them to decide what to fill or blank. MoveAction(1)
 * activates the object and fades it in through the Move coroutine. MoveAction(0) fades it out,
 * then OnDisable returns the pooled card button, hides the object and clears isShowing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterProfileController : MenuSceneSingleton<MonsterProfileController>
{
	public bool isShowing = false;
	
	public SimpleButton closeButton;
	public GameObject goAniBlock = null;			// 돌아가기 버튼의 Click callback이 여러번 불리는 경우를 방지하기 위해 추가
	public GameObject goCardButtonHolder;
	
	public UIPanel container;
	public UIPlayTween tweenPlayer;
	
	public UILabel rightTopLabel;
	public UILabel rightBottomLabel;

	// Facebook icon on the right-bottom dalog.
	public UISprite facebookIcon;

	public UILabel leftTopLabel;
	public UILabel leftMidLabel;
	public UILabel leftBottomLabel;
	
	public UISprite leftPrepareProfileIcon;
	
	public UITexture leftProfileIcon;		// FB Icon on the top-left dialog.

	public UILabel		monsterNameLabel;
	public UILabel		monsterLvLabel;
	public UILabel		monsterSkillLvTextLabel;
	public UILabel 		monsterSkillLvLabel;
	public UILabel 		monsterCostTextLabel;
	public UILabel 		monsterCostLabel;
	public UILabel 		monsterRaceTextLabel;
	public UILabel 		monsterRaceLabel;
	public UILabel 		monsterHpTextLabel;
	public UILabel 		monsterHpLabel;
	public UILabel 		monsterAttackTextLabel;
	public UILabel 		monsterAttackLabel;
	public UILabel 		monsterRecoverTextLabel;
	public UILabel 		monsterRecoverLabel;

	public SimpleButton shareBtn;
	public SimpleButton favorBtn;
	public UISprite favorSprite;
	public UILabel favorLabel;
	public SimpleButton topBtn;
	public UISprite topSprite;
	public UILabel topLabel;

	public UIButton[]	buttons;
	public UILabel[] buttonLabels;

	/// <summary>
	/// True only while ShowMonsterProfile is displaying the player's own card. It must be set
	/// before SetMonsterInfo and SetPlayerInfo run, since both branch on it.
	/// </summary>
	bool _isInventory = false;
	/// <summary>
	/// Set only by ShowFriendProfile and null in the inventory and helper modes. Button layouts 1
	/// and 4, SelectFriend, SendMail and ShowFriendProfolio all read its members.
	/// </summary>
	FriendData _friendData = null;
	/// <summary>
	/// Pooled card button kept across shows while non-null. OnDisable hands it back to pool 1
	/// during a closing routine.
	/// </summary>
	GameObject _goCardButton = null;
	HelperButtonData _helperBtnData = null;
	/// <summary>
	/// Last card given to SetupButtons. The share button reads it at click time, and Move's close
	/// branch compares its flags.
	/// </summary>
	Card _currentCard = null;

	/// <summary>
	/// Snapshot of the card's top and favor flags, taken only in ShowMonsterProfile. On close they
	/// are compared with the card to tell the inventory something changed.
	/// </summary>
	bool _lastIsTop = false;
	bool _lastIsFavor = false;

	/// <summary>
	/// Tells OnDisable whether the Facebook icon must be released and the left labels moved back.
	/// </summary>
	bool _isTopLeftIconEnabled = false;			// FB Icon on the top-left dialog.

	Texture2D _facebookProfileIconTexture = null;

	public MonsterProfileStars stars;


	void Awake()
	{
		// The first instance becomes the singleton; later ones leave it as is.
		if (_instance == null)
			_instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Starts hidden until a Show call. The close button routes to MoveAction(0), which fades
		// the popup out.
		gameObject.SetActive(false);
		isShowing = false;
		
		_isTopLeftIconEnabled		= false;
		_facebookProfileIconTexture	= null;

		closeButton.Init(new SimpleCallback(new CallbackData<int> (MoveAction, 0)));
	}
	
	public void ShowMonsterProfile(Card card, SimpleCallback selectCallback = null)
	{
		// A second show request while open is ignored, so the current mode's fields aren't
		// overwritten.
		if (isShowing)
			return;

		facebookIcon.gameObject.SetActive(false);
		
		_isInventory = true;
		_friendData = null;
		_helperBtnData = null;
		
		SetMonsterInfo(card);
		SetupMonsterIcon(card);
		SetPlayerInfo(0, string.Empty, string.Empty);

		_lastIsTop = card.isTop;
		_lastIsFavor = card.isFavor;
		UpdateFav(card.isFavor);
		UpdateTop(card.isTop);

		// Card-picking contents use layout 3, which has Select wired to the caller's
		// selectCallback, plus Detail and Top. Any other content gets inventory layout 0.
		switch (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content)
		{
		case MenuContent.ChangeHelper:
		case MenuContent.Team3:
		case MenuContent.Inventory6:
			SetupButtons(3, card, selectCallback);
			break;
		default:
			SetupButtons(0, card);
			break;
		}

		// MoveAction(1) can skip opening while the menu animates or CardView is showing; the
		// fields above stay set either way.
		MoveAction(1);
	}
	
	public void ShowFriendProfile(HelperButtonData data)
	{
		if (isShowing)
			return;

		facebookIcon.gameObject.SetActive(false);
		rightBottomLabel.transform.localPosition = new Vector3(0f, -15f, 0f);
		
		_isInventory = false;
		_friendData = null;
		
		// With null data, only the Facebook icon and the UID label position change before opening.
		if (data != null)
			_friendData = data.friendData;
		_helperBtnData = data;
		
		if (_friendData != null)
		{
			BattleHelperType type = _friendData.type;
			SetMonsterInfo(_friendData.friendCard);
			SetupMonsterIcon(_friendData.friendCard);
			SetPlayerInfo(_friendData.lv, _friendData.friendName, _friendData.friendId, type);
			UpdateTop(_friendData.isTop);

			// data.layoutIndex chooses the buttons. For example, 1 gives Detail, Select and Friend
			// info, and 4 gives Detail, Send mail, then Invite or Delete.
			SetupButtons(data.layoutIndex, _friendData.friendCard);
		}
		
		MoveAction(1);
	}
	
	public void ShowHelperProfile()
	{
		if (isShowing)
			return;

		// Facebook-logged players see the icon, and the UID label shifts 27 units left to make
		// room for it.
		if (YPData.userData.loginType.Equals("facebook"))
		{
			facebookIcon.gameObject.SetActive(true);
			rightBottomLabel.transform.localPosition = new Vector3(-27f, -15f, 0f);
		}
		else
		{
			facebookIcon.gameObject.SetActive(false);
			rightBottomLabel.transform.localPosition = new Vector3(0f, -15f, 0f);
		}
		
		_isInventory = false;
		_friendData = null;
		_helperBtnData = null;
		
		UserData d = YPData.userData;

		SetMonsterInfo(d.helperCard);
		SetupMonsterIcon(d.helperCard);
		SetPlayerInfo(d.lv, d.displayName, d.uid);

		// Layout 2 has no favor or top buttons, and its share button shares the profile instead of
		// the card.
		SetupButtons(2, d.helperCard);

		MoveAction(1);
	}

	public void ShowFriendProfolio()
	{
		// Hands the friend's uid to FriendShowcase before switching middle content, then closes
		// the popup.
		FriendShowcase.GetInstance().uid = _friendData.friendId;
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(55);
		MoveAction(0);
	}
	
	/// <summary>
	/// Used for the own-helper profile. The EXP label reads "exp/exp+expToLvUp", so exp 40 with
	/// expToLvUp 60 gives "EXP : 40/100". In inventory mode all four labels are blanked.
	/// </summary>
	void SetPlayerInfo(int level, string name, string id)
	{
		if (_isInventory)
		{
			leftTopLabel.text = string.Empty;
			leftBottomLabel.text = string.Empty;
			rightTopLabel.text = string.Empty;
			rightBottomLabel.text = string.Empty;
		}
		else
		{
			leftTopLabel.text = string.Format("Lv.{0}", level);
			leftBottomLabel.text = name;
			rightTopLabel.text = string.Format("EXP : {0}/{1}", YPData.userData.exp, YPData.userData.exp + YPData.userData.expToLvUp);
			rightBottomLabel.text = string.Format("UID : {0}", id);
		}
	}
	
	/// <summary>
	/// Friend variant: the top-right label shows the relation instead of EXP. Either Facebook type
	/// also starts the profile icon through SetupFacebookProfileIcon. Any other type shows the hero
	/// label.
	/// </summary>
	void SetPlayerInfo(int level, string name, string id, BattleHelperType friendType)
	{
		if (_isInventory)
		{
			leftTopLabel.text = string.Empty;
			leftBottomLabel.text = string.Empty;
			rightTopLabel.text = string.Empty;
			rightBottomLabel.text = string.Empty;
		}
		else
		{
			leftTopLabel.text = string.Format("Lv.{0}", level);
			leftBottomLabel.text = name;
			switch (friendType)
			{
			case BattleHelperType.Friend:
				rightTopLabel.text = LM.Text("LABEL_FRIEND");
				break;
			case BattleHelperType.Facebook:
				rightTopLabel.text = LM.Text("LABEL_FACEBOOKFRIEND");
				SetupFacebookProfileIcon();
				break;
			case BattleHelperType.FacebookAndFriend:
				rightTopLabel.text = LM.Text("LABEL_FACEBOOKFRIEND") + " / " + LM.Text("LABEL_FRIEND");
				SetupFacebookProfileIcon();
				break;
			default:
				rightTopLabel.text = LM.Text("LABEL_HERO");
				break;
			}
			rightBottomLabel.text = string.Format("UID : {0}", id);
		}
	}
	
	/// <summary>
	/// Runs before SetPlayerInfo in every Show path. In the non-inventory modes it writes EXP only
	/// when _friendData is null.
	/// </summary>
	void SetMonsterInfo(Card card)
	{
		if (_isInventory)
		{
			leftMidLabel.text = card.name;
		}
		else
		{
			leftMidLabel.text = string.Empty;
			if (_friendData == null)
				rightTopLabel.text = string.Format("EXP : {0}/{1}", YPData.userData.exp, YPData.userData.exp + YPData.userData.expToLvUp);
		}
		
		// NGUI color tags draw the number in grey, and [-] restores the label color before the
		// name.
		monsterNameLabel.text = string.Format("[B0B0B0]No.{0}[-] {1}", card.monsterId, card.name);
		// A card at its level cap shows "MAX" instead of the number.
		monsterLvLabel.text = card.level == card.maxLevel ? "MAX" : card.level.ToString();
		
		monsterSkillLvTextLabel.text = LM.Text("CHRDIALOG_SKILL_LV");
		monsterSkillLvLabel.text = card.activeSkillLevel.ToString();
		monsterCostTextLabel.text 	= LM.Text("LABEL_COST");
		monsterCostLabel.text 	= card.teamSize.ToString();
		monsterRaceTextLabel.text 	= LM.Text("LABEL_RACE");
		// The localization key is the card's race appended to "LABEL_RACE_".
		monsterRaceLabel.text 	= LM.Text("LABEL_RACE_"+card.race);
		monsterHpTextLabel.text 	= LM.Text("CHRDIALOG_HP");
		monsterHpLabel.text 	= card.hp.ToString();
		monsterAttackTextLabel.text 	= LM.Text("CHRDIALOG_ATK");
		monsterAttackLabel.text 	= card.attack.ToString();
		monsterRecoverTextLabel.text 	= LM.Text("CHRDIALOG_REV");
		monsterRecoverLabel.text 	= card.recover.ToString();
		stars.SetRare(card.monster.star);
	}

	/// <summary>
	/// Writes the flag straight onto the card; the change is noticed on close through _lastIsFavor.
	/// The button sound becomes Click when turned on and Cancel when turned off.
	/// </summary>
	void SetFavor(Card card, bool isFavor)
	{
		card.isFavor = isFavor;
		UpdateFav(card.isFavor);

		if (isFavor)
			favorBtn.sfxUI = SFXUI.Click;
		else
			favorBtn.sfxUI = SFXUI.Cancel;
	}

	/// <summary>
	/// Same as SetFavor but for the top flag, compared on close against _lastIsTop.
	/// </summary>
	void SetTop(Card card, bool isTop)
	{
		card.isTop = isTop;
		UpdateTop(card.isTop);

		if (isTop)
			topBtn.sfxUI = SFXUI.Click;
		else
			topBtn.sfxUI = SFXUI.Cancel;
	}

	/// <summary>
	/// Toggles isTop on every cached helper entry whose friendId matches, so duplicate entries each
	/// flip. It then re-sorts with the current sort type so the list order follows.
	/// </summary>
	void SetFriendTop(FriendData data)
	{
		FriendData[] friends = YPData.userData.cachedHelperData;
		for (int i = 0; i < friends.Length; i++)
		{
			if (friends[i].friendId == data.friendId)
			{
				friends[i].isTop = !friends[i].isTop;
				UpdateTop(friends[i].isTop);
			}
		}

		Debug.Log("Sort");
		MenuSceneSingleton<FilterSortingController>.GetInstance().SortSet(MenuSceneSingleton<FilterSortingController>.GetInstance().currentSortType);
	}

	/// <summary>
	/// Both UpdateFav and UpdateTop only restyle the sprite and label; they never touch the card.
	/// </summary>
	void UpdateFav(bool isFavor)
	{
		if (isFavor)
		{
			favorSprite.spriteName = "icon_fav_on";
			favorLabel.color = new Color(255, 255, 0);
		}
		else
		{
			favorSprite.spriteName = "icon_fav_off";
			favorLabel.color = Color.white;
		}
	}

	void UpdateTop(bool isTop)
	{
		if (isTop)
		{
			topSprite.spriteName = "icon_top_on";
			topLabel.color = new Color(255, 255, 0);
		}
		else
		{
			topSprite.spriteName = "icon_top_off";
			topLabel.color = Color.white;
		}
	}
	
	/// <summary>
	/// Fetches the card button from pool 1 under the holder on first use. Later shows re-init the
	/// same object with the new card.
	/// </summary>
	void SetupMonsterIcon(Card card)
	{	
		if (_goCardButton == null)
			_goCardButton = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(1, goCardButtonHolder, true);
		CardButton cb = _goCardButton.GetComponent<CardButton>();
		CardButtonData data = new CardButtonData(card);
		cb.Init(data, null, true);
		cb.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Favor and top are hidden first, so only layouts that enable them show them. Slots 0–3 and 5
	/// are set per layout, and slot 4 becomes Cancel after the switch for any index.
	/// </summary>
	void SetupButtons(int index, Card card, SimpleCallback selectCallback = null)
	{
		favorBtn.gameObject.SetActive(false);
		topBtn.gameObject.SetActive(false);

		_currentCard = card;
		int i = 0;
		switch (index)
		{
		// Inventory and Helper set.
		case 0:
			SetupShareButton(true, true);

			favorBtn.gameObject.SetActive(true);
			favorBtn.Init(GameTools.CreateCallback(() =>
			{
				SetFavor(card, !card.isFavor);
			}), LM.Text("CHRDIALOG_FAV"));
			topBtn.gameObject.SetActive(true);
			topBtn.Init(GameTools.CreateCallback(() =>
			{
				SetTop(card, !card.isTop);
			}), LM.Text("LABEL_TOP"));

			// Detail sits at slot 0; Strengthen, Evolve and Amplify follow in order, each only
			// when eligible. For example, Strengthen plus Evolve gives selectedIndex 2, so Amplify
			// lands in slot 3.
			int selectedIndex = 0;
			SetupButton(0, true, () => ShowCardView(card), LM.Text("LABEL_DETAIL"));
			if (card.race != RacialType.Evolve && card.maxLevel > 1)
			{
				SetupButton(1, true, () => EnhanceMonster(), LM.Text("LABEL_STRENGTHEN"));
				selectedIndex++;
			}
			if (card.race != RacialType.Evolve && card.monster.evolveMonsterId > 0)
			{
				SetupButton(1 + selectedIndex, true, () => EvolveMonster(), LM.Text("LABEL_EVOLVE"));
				selectedIndex++;
			}
			else SetupButton(1 + selectedIndex, false, null, string.Empty);

			// Amplify needs the monster to have AP, the card to be at max level, and AP not yet
			// maxed. It doesn't advance selectedIndex, so the loop below keeps its slot.
			if (card.monster.maxAP > 0 && card.level == card.maxLevel && !card.isApLvMax)
			{
				SetupButton(1 + selectedIndex, true, () => AmplifyMonster(card), LM.Text("LABEL_AMPLIFY"));
			}
			else SetupButton(1 + selectedIndex, false, null, string.Empty);

			// Hides every slot past the last used one, except slot 4, which is reserved for
			// Cancel.
			for (i = 0; i < buttons.Length; i++)
			{
				if (i > 1 + selectedIndex && i != 4)
					SetupButton(i, false, null, string.Empty);
			}
			SetupButton(5, false, null, string.Empty);
			break;
		// Other user set.
		case 1:
			// Only a plain Friend gets the top toggle, which flips the cached helper entry rather
			// than a card.
			if (_friendData.type == BattleHelperType.Friend)
			{
		        topBtn.gameObject.SetActive(true);
				topBtn.Init(GameTools.CreateCallback(() =>
				{
					SetFriendTop(_friendData);
				}), LM.Text("LABEL_TOP"));
			}
			SetupShareButton(false, true);

			SetupButton(0, true, () => ShowCardView(card), PublicString.detail);
			SetupButton(1, true, () => SelectFriend(), PublicString.select);
			// Friend info appears only for the two types that include an in-game friend.
			if (_friendData.type == BattleHelperType.Friend || _friendData.type == BattleHelperType.FacebookAndFriend)
				SetupButton(2, true, () => ShowFriendProfolio(), LM.Text("LABEL_FRIENDINFO"));
			else SetupButton(2, false, null, string.Empty);
			SetupButton(3, false, null, string.Empty);
			SetupButton(5, false, null, string.Empty);
			break;
		// Helper set.
		case 2:
			SetupShareButton(true, false);

			SetupButton(0, true, () => ShowCardView(card), PublicString.detail);
			// In the ChangeHelper view there is no Change representative option, so Account info
			// moves up to slot 1.
			if (MenuSceneSingleton<MenuController>.GetInstance().currentView != MenuContent.ChangeHelper)
			{
				SetupButton(1, true, () => ChangeRepresentative(), LM.Text("LABEL_REPRESENT_CNG"));
				SetupButton(2, true, () => ShowAccountInfo(), LM.Text("LABEL_ACINFO"));
				SetupButton(3, false, null, string.Empty);
				SetupButton(5, false, null, string.Empty);
			}
			else
			{
				SetupButton(1, true, () => ShowAccountInfo(), LM.Text("LABEL_ACINFO"));
				SetupButton(3, false, null, string.Empty);
				SetupButton(2, false, null, string.Empty);
				SetupButton(5, false, null, string.Empty);
			}
			break;
		case 3:
			SetupShareButton(true, true);

			favorBtn.gameObject.SetActive(false);
			topBtn.gameObject.SetActive(true);
			topBtn.Init(GameTools.CreateCallback(() =>
			{
				SetTop(card, !card.isTop);
			}), LM.Text("LABEL_TOP"));

			SetupButton(0, true, new EventDelegate.Callback(() => 
			{
				selectCallback.SendCallback();
			}), PublicString.select);
			SetupButton(1, true, new EventDelegate.Callback(() => 
			{
				ShowCardView(card);
			}), PublicString.detail);
			SetupButton(2, false, null, string.Empty);
			SetupButton(3, false, null, string.Empty);
			SetupButton(5, false, null, string.Empty);
			break;
		case 4:
			SetupShareButton(false, true);

			// Reuses the switch-scoped selectedIndex. Slots fill as Detail 0, Mail 1, Invite or
			// Delete 2, then Friend info 3 for friend types; a Facebook-only friend ends with slot
			// 3 hidden.
			selectedIndex = 0;
			SetupButton(selectedIndex++, true, () => ShowCardView(card), PublicString.detail);
			SetupButton(selectedIndex++, true, () => SendMail(), LM.Text("LABEL_SENDMAIL"));

			if (_friendData.type == BattleHelperType.Facebook)
				SetupButton(selectedIndex++, true, () => 
				{
					// Closes the popup first, then opens the friend request dialog with the
					// friend's details.
					MoveAction(0);
					DialogManager.GetInstance().CustomFriendRequestDialog(_friendData.friendName, _friendData.lv.ToString(), _friendData.statusMessage, _friendData.lastLoginTimeStamp.ToString(), _friendData.friendCard, _friendData.friendId);
				}, LM.Text("LABEL_INVITE"));
			else SetupButton(selectedIndex++, true, () => DeleteFriend(), LM.Text("LABEL_DELETE"));

			if (_friendData.type == BattleHelperType.Friend || _friendData.type == BattleHelperType.FacebookAndFriend)
				SetupButton(selectedIndex++, true, () => ShowFriendProfolio(), LM.Text("LABEL_FRIENDINFO"));

			for (; selectedIndex < 4; selectedIndex++)
				SetupButton(selectedIndex, false, null, string.Empty);
			SetupButton(5, false, null, string.Empty);
			break;
		}
		SetupButton(4, true, () => MoveAction(0), LM.Text("LABEL_CANCEL"));
		
	}
	
	/// <summary>
	/// 0 closes and 1 opens; any other value does nothing. Opening is skipped while the menu is in
	/// its animation state or CardView is showing.
	/// </summary>
	public void MoveAction(int actionIndex)
	{
		switch (actionIndex)
		{
		case 0:
			base.StartCoroutine(Move(InOrOut.Out, 0));
			break;
		case 1:
			if (MenuSceneSingleton<MenuController>.GetInstance().currrentState == MenuState.Animation
			    || MenuSceneSingleton<CardView>.GetInstance().isShowing)
				break;

			gameObject.SetActive(true);
			base.StartCoroutine(Move(InOrOut.In, 0));
			tweenPlayer.Play(true);
			break;
		}
	}
	/// <summary>
	/// Lets OnDisable tell the close routine apart from other times Unity disables the object.
	/// </summary>
	bool _closingRoutineActived = false;
	IEnumerator Move(InOrOut inOrOut, int setIndex)
	{
		// The close button stays disabled during the fade, and each fade's callback turns it back
		// on.
		closeButton.isEnable = false;

		if(goAniBlock != null)
			goAniBlock.SetActive(true);				// 돌아가기 버튼 Collider를 비활성화 시키기 위해 추가

		if (inOrOut == InOrOut.In)
		{
			Debug.Log("Show Monster Profile");
			isShowing = true;
			gameObject.transform.localPosition = Vector3.zero;
			// Waits one frame after placing the panel, then fades alpha from 0.03 to 1 over 0.15
			// seconds.
			yield return 1;
			AnimationHelper.FadeUIPanel(container, 0.03f, 1.0f, 0.15f, 0.0f, EaseType.linear, GameTools.CreateCallback(() =>
			{
				closeButton.isEnable = true;
			}));
			yield return CoroutineReturnHelper.shortWait0020;
		}
		else if (_currentCard != null)
		{
			if (_lastIsFavor != _currentCard.isFavor || _lastIsTop != _currentCard.isTop)
				MenuSceneSingleton<InventoryController>.GetInstance().isChange = true;

			_closingRoutineActived = true;

			// Refreshes the card grid when it is the current view, so icons reflect favor or top
			// changes.
			if (MenuSceneSingleton<MenuController>.GetInstance() != null
			    && CardGridController.GetInstance() != null
			    && MenuSceneSingleton<MenuController>.GetInstance().currentMCO.type == ViewType.CardGrid)
			{
				CardGridController.GetInstance().gridView.Refresh(false);
			}

			AnimationHelper.FadeUIPanel(container, 1.0f, 0.03f, 0.15f, 0.0f, EaseType.linear, GameTools.CreateCallback(() =>
			{
				closeButton.isEnable = true;
			}));
			yield return CoroutineReturnHelper.shortWait0020;

			// Calls OnDisable directly while the flag is set, so the pool return and hide happen
			// at the end of the fade.
			OnDisable();
			_closingRoutineActived = false;
		}
	}
	
	/// <summary>
	/// Unity callback; cleanup runs only while the closing flag is set.
	/// </summary>
	void OnDisable()
	{
		if(_closingRoutineActived)
		{
			// Parks the popup far below the screen before deactivating it.
			gameObject.transform.localPosition = GameTools.V3(0, -9000, 0);
			if (_goCardButton != null)
			{
				MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(_goCardButton, 1, true);
				_goCardButton.transform.localScale = Vector3.one;
				_goCardButton = null;
			}

			gameObject.SetActive(false);
			isShowing = false;

			// 페이스북 아이콘과 프로필 텍스쳐를 Releasing 한다.
			if(_isTopLeftIconEnabled)
			{

				if(_facebookProfileIconTexture != null)
				{
					// Stops this object's EasyCoroutine routines before asking the icon to release
					// its texture. DontRequireReceiver avoids an error if nothing handles the
					// message.
					EasyCoroutine.StopAllCoroutine(gameObject, false);
	
					leftProfileIcon.gameObject.SendMessage("ReleaseFBIcon", SendMessageOptions.DontRequireReceiver);
				}

				// Resets the left labels to x 0 and hides both the placeholder and the profile
				// texture.
				EnableLeftIcon(false);
			}
		}
	}
	
	void ShowCardView(Card card)
	{
		base.StartCoroutine(_ShowCardView(card));
	}
	
	/// <summary>
	/// Does nothing if CardView is already open. Monster ids in kingBossIDList prepare one battle
	/// scene set and all others another, and both loads finish before CardView.Init.
	/// </summary>
	IEnumerator _ShowCardView(Card card)
	{
		if (!MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{
			Debug.Log("Showing Cardview from detail button");
			BaseSingleton<MarqueeMessage>.GetInstance().Close();
			if (MenuSceneSingleton<MenuController>.GetInstance().kingBossIDList.Contains(card.monsterId))
			{
				yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(900));
				yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(900));
			}
			else
			{
				yield return StartCoroutine(ResourcesManager.GetInstance().MakeSureBattleSceneIsReady(901));
				yield return StartCoroutine(ResourcesManager.GetInstance().LoadBattleSceneToDic(901));
			}
			MenuSceneSingleton<CardView>.GetInstance().Init(card, false);
			yield return 1;
		}
	}
	
	/// <summary>
	/// Records the chosen friend in the world map, the user data and curFriendData before switching
	/// content.
	/// </summary>
	void SelectFriend()
	{
		MenuSceneSingleton<WorldMapController>.GetInstance().selectedFriendId = _friendData.friendId;
		YPData.userData.lastFriendId = _friendData.friendId;
		YPData.curFriendData = _friendData;
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(8);
		MoveAction(0);
	}
	
	/// <summary>
	/// Asks for confirmation first. On confirm it fades out and removes the friend through
	/// _helperBtnData.
	/// </summary>
	void DeleteFriend()
	{
		DialogManager.GetInstance().CustomSmallDialogEx(
			LM.Text("LABEL_DELETE_FD"),
			LM.Text("DIALOG_DELETE_FD"), GameTools.CreateCallback(() => 
			{
				StartCoroutine(Move(InOrOut.Out, 0));
				MenuSceneSingleton<SocialController>.GetInstance().RemoveFriendData(_helperBtnData);
			}));
	}
	
	void SendMail()
	{
		MenuSceneSingleton<SocialController>.GetInstance().GoToMailContentPage(_friendData);
		MoveAction(0);
	}
	
	void EnhanceMonster()
	{
		MenuSceneSingleton<InventoryController>.GetInstance().GoUpgradeView();
		MoveAction(0);
	}
	
	void EvolveMonster()
	{
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(19);
		MoveAction(0);
	}
	
	/// <summary>
	/// If the inventory isn't overloaded but the team is over cost, shows an error whose button
	/// returns to content 0. Otherwise it loads the amplification prefab under the UIRoot at x
	/// −3000, sets it up with the card and shows it. The profile closes in both cases.
	/// </summary>
	void AmplifyMonster(Card _card)
	{
		if (!YPData.userData.isInventoryOverload && MenuSceneSingleton<MenuController>.GetInstance().CheckOvercost())
		{
			DialogManager.GetInstance().ShowMessageDialog
			(
				LM.Text("LABEL_READYBATTLE"),
				LM.Text("ERROR_NOCOST"),
				GameTools.CreateCallback(() =>
				{
					MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(0);
				}),
				null,
				DialogButtonType.OneButton
			);
			
			MoveAction(0);
			return;
		}
		
		GameObject amplificationUIRes = Resources.Load("Prefabs/Amplification/AmplificationUI") as GameObject;
		
		if (amplificationUIRes != null)
		{
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
			amplificationUIRes = GameTools.AddChild(root.gameObject, amplificationUIRes, true);
			amplificationUIRes.transform.localPosition = new Vector3(-3000, 0, 0);
			
			AmplificationUI amplificationUI = amplificationUIRes.GetComponent<AmplificationUI>();
			amplificationUI.Setup(_card);
			
			amplificationUI.Show();
		}
		
		MoveAction(0);
	}
	
	void ChangeRepresentative()
	{
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(22);
		MoveAction(0);
	}
	
	void ShowSettings()
	{
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(12);
		MoveAction(0);
	}
	
	/// <summary>
	/// Acts only for the player's own profile, not a friend's.
	/// </summary>
	void ShowAccountInfo()
	{
		if (_friendData == null)
		{
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(41);
			MoveAction(0);
		}
	}
	
	void SendFriendRequest()
	{
	}
	
	/// <summary>
	/// EventDelegate.Set replaces earlier onClick handlers, so no callback from a previous layout
	/// survives; null clears them. The index must be valid for both buttons and buttonLabels.
	/// </summary>
	void SetupButton(int index, bool active, EventDelegate.Callback callback = null, string label = "")
	{
		EventDelegate.Set(buttons[index].onClick, callback);
		buttonLabels[index].text = label;
		buttons[index].gameObject.SetActive(active);
	}

	/// <summary>
	/// The card share reads _currentCard when clicked, not when set up.
	/// </summary>
	void SetupShareButton(bool active, bool isCard = true)
	{
		shareBtn.gameObject.SetActive(active);
		if (active)
		{
			if (isCard)
			{
				shareBtn.Init(GameTools.CreateCallback(() =>
				{
					ShareManager.GetInstance().ShareCard(_currentCard, ShareLocation.FacebookSDK);
				}), LM.Text("LABEL_SHARE"));
			}
			else
			{
				shareBtn.Init(GameTools.CreateCallback(() =>
				{
					ShareManager.GetInstance().ShareProfile(ShareLocation.FacebookSDK);
				}), LM.Text("LABEL_SHARE"));
			}
		}
	}

	/// <summary>
	/// Enabling moves the three left labels to x 55 and shows the placeholder; disabling moves them
	/// back to x 0. Both hide the profile texture, which SetupFacebookProfileIcon reveals.
	/// </summary>
	private void EnableLeftIcon(bool isEnable)
	{
		_isTopLeftIconEnabled = isEnable;

		if(isEnable)
		{
			Vector3 v = leftTopLabel.transform.localPosition;
			v.x = 55f;
			leftTopLabel.transform.localPosition = v;
			
			v = leftMidLabel.transform.localPosition;
			v.x = 55f;
			leftMidLabel.transform.localPosition = v;
			
			v = leftBottomLabel.transform.localPosition;
			v.x = 55f;
			leftBottomLabel.transform.localPosition = v;
			
			leftPrepareProfileIcon.gameObject.SetActive(true);
			leftProfileIcon.gameObject.SetActive(false);
		}
		else
		{
			Vector3 v = leftTopLabel.transform.localPosition;
			v.x = 0f;
			leftTopLabel.transform.localPosition = v;
			v = leftMidLabel.transform.localPosition;
			v.x = 0f;
			leftMidLabel.transform.localPosition = v;
			v = leftBottomLabel.transform.localPosition;
			v.x = 0f;
			leftBottomLabel.transform.localPosition = v;

			leftPrepareProfileIcon.gameObject.SetActive(false);
			leftProfileIcon.gameObject.SetActive(false);

		}

	}

	/// <summary>
	/// Without a fbUid only the placeholder shows. With one, it starts the download through
	/// FBIconDownloader if present, scales the icon in from zero over 0.2 seconds, and hides the
	/// placeholder.
	/// </summary>
	private void SetupFacebookProfileIcon()
	{
		EnableLeftIcon(true);

		/**
		 * 페이스북 프로필 텍스쳐 download.
		 */
		if(_friendData != null
		   && !string.IsNullOrEmpty(_friendData.fbUid))
		{
			Debug.Log("TEST2 _friendData.fbUid == " + _friendData.fbUid);

			leftProfileIcon.gameObject.SetActive(true);
			FBIconDownloader fbIcon = leftProfileIcon.GetComponent<FBIconDownloader>();
			if(fbIcon != null)
				fbIcon.SetFBIcon(_friendData.fbUid);
			leftProfileIcon.transform.localScale = Vector3.zero;
			TweenScale.Begin(leftProfileIcon.gameObject, 0.2f, Vector3.one).method = UITweener.Method.EaseOut;
			leftPrepareProfileIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Takes the downloaded picture for the friend's fbUid from FBController and shows it with the
	/// same scale-in. It then unsubscribes, so it handles only one completion.
	/// </summary>
	private void OnDownloadFacebookIconFinishHEHE()
	{
		if(FBController.GetInstance().profilePicDic.ContainsKey(_friendData.fbUid))
		{
			leftProfileIcon.mainTexture = FBController.GetInstance().profilePicDic[_friendData.fbUid];
		}

		leftProfileIcon.gameObject.SetActive(true);
		leftProfileIcon.transform.localScale = Vector3.zero;
		TweenScale.Begin(leftProfileIcon.gameObject, 0.2f, Vector3.one).method = UITweener.Method.EaseOut;
		leftPrepareProfileIcon.gameObject.SetActive(false);

		
		FBController.GetInstance().downloadCompleteDelegate -= OnDownloadFacebookIconFinishHEHE;
		
	}
}
