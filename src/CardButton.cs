/*
 * Drives one NGUI card slot in the menus, turning a CardButtonData into a monster card, a
 * list-view icon or a placeholder (empty, add, remove, unknown), then adding per-screen overlays
 * such as team numbers, material or removal order, status labels and exp, skill or merge arrows.
 * The overlays come from state held by menu singletons. Update runs a long-press timer: after 0.25
 * s it starts loading the card view and after 0.5 s, once the monster is created, opens it, while
 * moving the pointer or dragging the scroll view cancels the press. OnClick sends a tap to the
 * callback, the grid controller or the amplification UI. Skill-info mode subscribes
 * ChangeSkillInfoText to AnimationHelper.globalAlphaDelegate, and Init, ResetUI and OnDisable
 * remove it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Most serialized references (mainWidget, collider, toolIcon, toolIconLabel, inUseHolder,
/// inUseSprite, statusLabel2, goNewLabel, bottomFrame, numberImage, symbol) are used without null
/// checks, so the prefab must assign them.
/// </summary>
public class CardButton : MonoBehaviour
{
	/// <summary>
	/// Status overlays drawn by ChangeStatusText: IsHelper shows a translated label in
	/// statusLabel2, IsUsing and IsNew show the in-use holder with the in-use or new sprite, NoSize
	/// shows a red cost error, CD shows a yellow cooldown only while it is above zero, and Nothing
	/// hides statusLabel.
	/// </summary>
	public enum CardStatus
	{
		IsHelper = 0,
		NoSize = 1,
		IsUsing = 2,
		IsNew = 3,
		CD = 4,
		Nothing = 5
	}

	/// <summary>
	/// Picks which atlas dictionary ChangeMonsterIcon reads for short icons: Normal uses
	/// ResourcesManager.monsterAtlasDic and ListView uses MenuController.listViewMonsterIconDic.
	/// </summary>
	public enum MonsterIconType
	{
		Normal = 0,
		ListView = 1
	}

	public int gridViewIndex = -1;

	/// <summary>
	/// Start fills this from the nearest parent when it is left empty. OnPress hooks its drag
	/// callbacks so a scroll can cancel a long press.
	/// </summary>
	public UIScrollView scrollView;

	public GameObject uiPart;

	public UIWidget mainWidget;

	public BoxCollider collider;

	public UISprite levelHolder;

	public UILabel levelLabel;

	public UILabel lblApLevel;

	public UISprite monsterIcon;

	public UISprite toolIcon;

	public UILabel toolIconLabel;

	public UISprite frame;

	public UISprite upperFrame;

	public UISprite bottomFrame;

	public UISprite elementBall;

	public UISprite numberImage;

	public UILabel numberLabel;

	public UISprite symbol;

	public UISprite systemMailIcon;

	public UILabel statusLabel;

	public GameObject goNewLabel;

	public UISprite inUseHolder;

	public UISprite inUseSprite;

	public UISprite newSprite;

	public UISprite newSpriteGlow;

	public UILabel statusLabel2;

	public GameObject goTargetObject;

	public GameObject goExpEffect;

	public GameObject goLightEffect;

	/// <summary>
	/// Cleared by Init and ResetUI and set when the card is already in the team, material, removal
	/// or amplify list. OnClick then plays the Cancel sound instead of Click.
	/// </summary>
	public bool isSelected;

	public SimpleCallback onClickCallback;

	/// <summary>
	/// When true, OnClick never calls onClickCallback and sends the tap to CardGridController
	/// instead.
	/// </summary>
	public bool isGridViewBtn;

	/// <summary>
	/// Amplify slots skip Update entirely, so a long press never opens the card view. InitMonster
	/// returns before the per-screen overlays, and taps on empty slots go to AmplificationUI.
	/// </summary>
	public bool isAmplifyBtn;

	public bool isSkillUp;

	public bool isExpUp;

	public bool isMergeUp;

	public bool isRecommendExp;

	/// <summary>
	/// Mirrors the NGUI press state set in OnPress. While it is true, Update advances the
	/// long-press timer.
	/// </summary>
	private bool _isPress;

	/// <summary>
	/// True between the scroll view's drag-started and drag-finished callbacks. Releasing the press
	/// clears it, and so does the 0.1 s delayed action scheduled when the card view opens.
	/// </summary>
	private bool _isDrag;

	/// <summary>
	/// Makes sure _InitCardView runs at most once per press. OnPress(false) resets it.
	/// </summary>
	private bool _isMonLoading;

	/// <summary>
	/// Seconds the current press has been held. OnPress(false) puts it back to zero.
	/// </summary>
	private float _timer;

	/// <summary>
	/// Layout flag stored by Init. ChangeMonsterIcon reads it to pick the sprite name, height and
	/// collider, and ChangeStatusText skips moving the AP label when it is true.
	/// </summary>
	private bool _isLong;

	/// <summary>
	/// Set while a Fade tween runs. Further Fade calls are ignored until the tween's callback
	/// clears it.
	/// </summary>
	private bool _isAnimation;

	/// <summary>
	/// True while ChangeSkillInfoText is subscribed to the global alpha delegate. Update then
	/// copies the global alpha onto levelLabel.
	/// </summary>
	private bool _isShowSkillCD;

	/// <summary>
	/// True while a scroll drag has carried the pointer at least 15 units from lastPos.
	/// </summary>
	private bool isDragging;

	/// <summary>
	/// Setting this to false makes Update cancel any press before the card view can load.
	/// </summary>
	public bool isCanShowCV = true;

	public CardButtonData _buttonData;

	private Color _tempColor;

	private string _tempString;

	public bool isUsing;

	/// <summary>
	/// When true, the press timer still runs but the card view is never loaded or opened.
	/// </summary>
	public bool disableCardView;

	public GameObject goExpUp;

	public GameObject goSkillUp;

	public GameObject goMergeUp;

	public GameObject goArrowUp;

	/// <summary>
	/// Cleared before PreLoadCVScene runs and set again inside it, so a tap that re-enters OnClick
	/// during that call does not open a second selection.
	/// </summary>
	private bool _isOK2Open = true;

	private string _maxLevelText = "Lv.MAX";

	/// <summary>
	/// Start and end local positions of the arrow's ping-pong tween. The end is 11 units above the
	/// start (-20.6 to -9.6 on y).
	/// </summary>
	private Vector3 _iconUpStartPos = new Vector3(23.5f, -20.6f, 0f);

	private Vector3 _iconUpEndPos = new Vector3(23.5f, -9.6f, 0f);

	/// <summary>
	/// Pointer position captured when the press begins. Update measures the 15-unit movement
	/// threshold from it, and it is zero when there is no press.
	/// </summary>
	private Vector2 lastPos = Vector2.zero;

	public CardButtonData buttonData
	{
		get
		{
			return _buttonData;
		}
		set
		{
			_buttonData = value;
		}
	}

	/// <summary>
	/// Picks the localized in-use sprite for en_US and for zh_HK/zh_TW. Other languages keep the
	/// sprite set in the prefab.
	/// </summary>
	private void Start()
	{
		if (inUseSprite != null)
		{
			switch (LanguageManager.currentLanguage)
			{
			case UserLanguage.en_US:
				inUseSprite.spriteName = "inuse_en";
				break;
			case UserLanguage.zh_HK:
			case UserLanguage.zh_TW:
				inUseSprite.spriteName = "inuse_zh";
				break;
			}
		}
		// An assigned scroll view is kept as is. The parent search below runs only when none was
		// set.
		if (!(scrollView == null))
		{
			return;
		}
		// Finds the nearest UIScrollView ancestor, which is null if there is none, so scroll drags
		// reach this button through OnPress.
		UIScrollView parentScrollView = NGUITools.FindInParents<UIScrollView>(base.transform);
		if (scrollView == null || parentScrollView != scrollView)
		{
			scrollView = parentScrollView;
		}
	}

	/// <summary>
	/// Installed on the scroll view by OnPress. lastPos is zeroed here, so during the drag Update
	/// measures the pointer's distance from the screen origin.
	/// </summary>
	private void OnDragStartedNGUI()
	{
		_isDrag = true;
		isDragging = false;
		lastPos = Vector2.zero;
	}

	/// <summary>
	/// Ends the drag state that OnDragStartedNGUI began and clears the movement tracking.
	/// </summary>
	private void OnDragFinishedNGUI()
	{
		_isDrag = false;
		isDragging = false;
		lastPos = Vector2.zero;
	}

	/// <summary>
	/// Runs the long-press state machine each frame. Nothing happens for amplify buttons, and the
	/// steps below decide whether a held press loads, opens or cancels the card view.
	/// </summary>
	private void Update()
	{
		if (isAmplifyBtn)
		{
			return;
		}
		if (_isDrag)
		{
			// Marks a real drag once the pointer is at least 15 units from lastPos. Below that,
			// the drag flag alone does not cancel the press.
			if (Vector2.Distance(UICamera.lastEventPosition, lastPos).CompareTo(15f) >= 0)
			{
				isDragging = true;
			}
			else
			{
				isDragging = false;
			}
		}
		if (_isPress)
		{
			// No data, or an unfound handbook entry: the press stays recorded but nothing is
			// loaded.
			if (buttonData == null || (buttonData != null && buttonData.card != null && isEmptyCard(buttonData.card.monsterId)))
			{
				return;
			}
			// Only monster, helper and list-view buttons open the card view on a long press. Every
			// other type ignores the hold.
			if (buttonData.type != CardButtonType.Monster && buttonData.type != CardButtonType.HelperMonster && buttonData.type != CardButtonType.ListView)
			{
				return;
			}
			// Cancels the press when the view is disallowed, the scroll view is really dragging,
			// or 1.5 s have passed with the monster already created. That last case covers a view
			// that should already have opened at 0.5 s.
			if (buttonData == null || !isCanShowCV || (_isDrag && isDragging) || (_timer.CompareTo(1.5f) >= 0 && MenuSceneSingleton<CardView>.GetInstance().isMonsterCreated))
			{
				OnPress(false);
				return;
			}
			else if (Vector2.Distance(UICamera.lastEventPosition, lastPos).CompareTo(15f) >= 0)
			{
				OnPress(false);
				return;
			}
			else
			{
				// Timeline of a steady hold: at 0.25 s the view is loaded once (guarded by
				// _isMonLoading), and at 0.5 s or later it opens as soon as CardView reports the
				// monster created. A slow load therefore opens it later, up to the 1.5 s cutoff
				// above.
				_timer += Time.deltaTime;
				if (!disableCardView)
				{
					if (_timer.CompareTo(0.25f) >= 0 && !_isMonLoading)
					{
						Debug.Log("Load Card View");
						Watchdog.SetTimer("CARDVIEW");
						_isMonLoading = true;
						_InitCardView();
					}
					if (_timer.CompareTo(0.5f) >= 0 && MenuSceneSingleton<CardView>.GetInstance().isMonsterCreated)
					{
						Debug.Log("Show Card View");
						Debug.Log(_timer);
						// Keeps _isDrag set for 0.1 s more so a release in the same gesture is not
						// read as a scroll.
						GameTools.DoAction(delegate
						{
							_isDrag = false;
						}, 0.1f);
						Debug.Log("CardButton: CardId == " + buttonData.card.cardId);
						MenuSceneSingleton<CardView>.GetInstance().OpenCardView();
						BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
						// Ends the press right away so the timer resets and the view is not opened
						// again on the next frame.
						OnPress(false);
					}
				}
			}
		}
		else if (_timer.CompareTo(0.25f) >= 0 && MenuSceneSingleton<CardView>.GetInstance().isMonsterCreated)
		{
			// Tears down a card view that was built but never opened while this button is not
			// pressed.
			MenuSceneSingleton<CardView>.GetInstance().CleanUpForFalseInit();
		}
		// In skill-info mode the level label follows the shared blink alpha.
		if (_isShowSkillCD && levelLabel.gameObject.activeSelf)
		{
			levelLabel.alpha = AnimationHelper.globalAlpha;
		}
	}

	/// <summary>
	/// Each yield of a non-null value resumes on the next frame, so _isDrag clears four frames
	/// after the coroutine starts.
	/// </summary>
	private IEnumerator ResetIsDrag()
	{
		yield return 1;
		yield return 1;
		yield return 1;
		yield return 1;
		_isDrag = false;
	}

	/// <summary>
	/// Main entry point for filling the slot. It drops any skill-info subscription, clears
	/// selection and arrow flags, stores the data and callback, resets the tool icon to its
	/// 100-high default, then lays out the visuals by button type. cardButtonData must not be null,
	/// because its type is read unguarded.
	/// </summary>
	public void Init(CardButtonData cardButtonData, SimpleCallback callback = null, bool isDefault = false, bool isShowLv = true, bool isLong = false)
	{
		if (_isShowSkillCD)
		{
			AnimationHelper.globalAlphaDelegate -= ChangeSkillInfoText;
			_isShowSkillCD = false;
		}
		mainWidget.enabled = true;
		collider.enabled = true;
		_isLong = isLong;
		isSelected = false;
		isExpUp = false;
		isRecommendExp = false;
		isSkillUp = false;
		isMergeUp = false;
		buttonData = cardButtonData;
		onClickCallback = callback;
		toolIcon.height = 100;
		// Default tool icon position. The long Empty layout below moves it to y 100.
		toolIcon.transform.localPosition = new Vector3(0f, 50f, 0f);
		inUseHolder.gameObject.SetActive(false);
		inUseSprite.gameObject.SetActive(false);
		if (lblApLevel != null)
		{
			lblApLevel.gameObject.SetActive(false);
		}
		switch (cardButtonData.type)
		{
		case CardButtonType.Monster:
			InitMonster(cardButtonData.card, isDefault, isShowLv, isLong);
			break;
		case CardButtonType.ListView:
			ResetUI();
			ChangeMonsterIcon(cardButtonData.card, MonsterIconType.ListView);
			if (!monsterIcon.gameObject.activeSelf)
			{
				monsterIcon.gameObject.SetActive(true);
			}
			break;
		// A helper slot is drawn like a monster card, but the element ball is hidden after
		// InitMonster has shown it.
		case CardButtonType.HelperMonster:
			if (toolIcon.gameObject.activeSelf)
			{
				toolIcon.gameObject.SetActive(false);
			}
			toolIcon.height = 100;
			if (toolIconLabel.gameObject.activeSelf)
			{
				toolIconLabel.gameObject.SetActive(false);
			}
			if (goNewLabel.activeSelf)
			{
				goNewLabel.SetActive(false);
			}
			InitMonster(cardButtonData.card, isDefault, isShowLv, isLong);
			elementBall.gameObject.SetActive(false);
			break;
		// Remove slot: a 120-high cancel icon with a translated cancel label. The monster icon is
		// hidden.
		case CardButtonType.Remove:
			ResetUI();
			if (!toolIcon.gameObject.activeSelf)
			{
				toolIcon.gameObject.SetActive(true);
			}
			toolIcon.height = 120;
			if (monsterIcon.gameObject.activeSelf)
			{
				monsterIcon.gameObject.SetActive(false);
			}
			toolIcon.spriteName = "icon_X_wif_lv";
			toolIconLabel.gameObject.SetActive(true);
			toolIconLabel.text = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
			break;
		// Empty slot: the sprite and size depend on the tall layout and on whether levels are
		// shown.
		case CardButtonType.Empty:
			ResetUI();
			if (!toolIcon.gameObject.activeSelf)
			{
				toolIcon.gameObject.SetActive(true);
			}
			if (toolIconLabel.gameObject.activeSelf)
			{
				toolIconLabel.gameObject.SetActive(false);
			}
			if (monsterIcon.gameObject.activeSelf)
			{
				monsterIcon.gameObject.SetActive(false);
			}
			if (!isLong)
			{
				if (isShowLv)
				{
					toolIcon.spriteName = "icon_empty_for_galley";
					toolIcon.height = 120;
				}
				else
				{
					toolIcon.spriteName = "icon_empty";
					toolIcon.height = 100;
				}
				// buttonData was set to this Empty data above, so the ListView test fails here and
				// the collider is always 130 x 130.
				collider.size = ((buttonData != null && buttonData.type == CardButtonType.ListView) ? new Vector3(100f, 100f, 1f) : new Vector3(130f, 130f, 1f));
			}
			else
			{
				// Tall empty slot: a 220-high icon raised to y 100 with a 130 x 230 collider,
				// matching the tall monster layout.
				toolIcon.spriteName = "icon_empty_long";
				toolIcon.height = 220;
				toolIcon.transform.localPosition = new Vector3(0f, 100f, 0f);
				collider.size = new Vector3(130f, 230f, 1f);
			}
			break;
		case CardButtonType.Add:
			ResetUI();
			if (!toolIcon.gameObject.activeSelf)
			{
				toolIcon.gameObject.SetActive(true);
			}
			toolIcon.height = 100;
			if (toolIconLabel.gameObject.activeSelf)
			{
				toolIconLabel.gameObject.SetActive(false);
			}
			if (monsterIcon.gameObject.activeSelf)
			{
				monsterIcon.gameObject.SetActive(false);
			}
			toolIcon.spriteName = "add_frame";
			break;
		case CardButtonType.Unknown:
			ResetUI();
			if (!toolIcon.gameObject.activeSelf)
			{
				toolIcon.gameObject.SetActive(true);
			}
			toolIcon.height = 100;
			if (toolIconLabel.gameObject.activeSelf)
			{
				toolIconLabel.gameObject.SetActive(false);
			}
			toolIcon.spriteName = "icon_nocharacter";
			break;
		}
	}

	public void DisableCardView(bool disable)
	{
		disableCardView = disable;
	}

	/// <summary>
	/// The result depends only on the current view and the data's collection state. It is true only
	/// on the Inventory8 screen for an Unknown entry, and buttonData must be non-null.
	/// </summary>
	private bool isEmptyCard(int cardID)
	{
		if (MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Inventory8 && buttonData.collection == CardButtonData.Collection.Unknown)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Lays out a monster card in three stages: short or tall geometry first, then either the
	/// unfound-handbook placeholder or the full monster visuals built from attribute-indexed sprite
	/// tables, then overlays chosen by the current menu screen. isDefault shows plain level text
	/// and skips all screen overlays.
	/// </summary>
	public void InitMonster(Card cardData, bool isDefault, bool isShowLv, bool isLong)
	{
		if (isLong)
		{
			// Tall layout: the sliced frame is 160 x 320 at scale 0.625, so it renders at 100 x
			// 200, the same size as the 200-high icon.
			frame.type = UIBasicSprite.Type.Sliced;
			frame.transform.localScale = new Vector3(0.625f, 0.625f, 1f);
			if (frame.width != 160)
			{
				frame.width = 160;
			}
			if (frame.height != 620)
			{
				frame.height = 320;
			}
			if (monsterIcon.height != 200)
			{
				monsterIcon.height = 200;
			}
			elementBall.transform.localPosition = new Vector3(-50f, 100f, 0f);
			levelHolder.transform.localPosition = new Vector3(50f, -103.3f, 0f);
			collider.size = new Vector3(130f, 230f, 1f);
			statusLabel.transform.localPosition = new Vector3(-40f, -92.7f, 0f);
		}
		else
		{
			// Short layout: an unscaled 100 x 100 simple frame. The collider is 100 x 100 for list
			// view and 130 x 130 otherwise.
			frame.type = UIBasicSprite.Type.Simple;
			frame.transform.localScale = Vector3.one;
			if (frame.width != 100)
			{
				frame.width = 100;
			}
			if (frame.height != 100)
			{
				frame.height = 100;
			}
			if (monsterIcon.height != 100)
			{
				monsterIcon.height = 100;
			}
			elementBall.transform.localPosition = new Vector3(-50f, 50f, 0f);
			levelHolder.transform.localPosition = new Vector3(50f, -53.3f, 0f);
			collider.size = ((buttonData != null && buttonData.type == CardButtonType.ListView) ? new Vector3(100f, 100f, 1f) : new Vector3(130f, 130f, 1f));
			statusLabel.transform.localPosition = new Vector3(-40f, -42.7f, 0f);
		}
		// An unfound handbook entry shows the empty gallery icon with its "No. id" caption instead
		// of the monster. SetLvText copies that text into toolIconLabel.
		if (!isDefault && buttonData != null && buttonData.card != null && isEmptyCard(buttonData.card.monsterId))
		{
			ResetUI();
			if (monsterIcon.gameObject.activeSelf)
			{
				monsterIcon.gameObject.SetActive(false);
			}
			if (!toolIcon.gameObject.activeSelf)
			{
				toolIcon.gameObject.SetActive(true);
			}
			toolIcon.spriteName = PublicString.icon_empty_for_galley;
			if (toolIcon.height != 120)
			{
				toolIcon.height = 120;
			}
			toolIcon.transform.localPosition = new Vector3(0f, 50f, 0f);
			if (!toolIconLabel.gameObject.activeSelf)
			{
				toolIconLabel.gameObject.SetActive(true);
			}
			SetLvText(SortType.MonsterId);
			return;
		}
		if (toolIcon.gameObject.activeSelf)
		{
			toolIcon.gameObject.SetActive(false);
		}
		if (toolIcon.height != 100)
		{
			toolIcon.height = 100;
		}
		if (toolIconLabel.gameObject.activeSelf)
		{
			toolIconLabel.gameObject.SetActive(false);
		}
		ChangeMonsterIcon(cardData, MonsterIconType.Normal, isLong);
		if (!monsterIcon.gameObject.activeSelf)
		{
			monsterIcon.gameObject.SetActive(true);
		}
		if (levelHolder != null && !levelHolder.gameObject.activeSelf)
		{
			levelHolder.gameObject.SetActive(true);
		}
		if (levelLabel != null && levelLabel.color.a != 1f)
		{
			levelLabel.alpha = 1f;
		}
		if (bottomFrame.gameObject.activeSelf)
		{
			bottomFrame.gameObject.SetActive(false);
		}
		// Both the bottom frame and the level holder take their sprites from elementIconLvString
		// indexed by attribute. The bottom frame adds the "_a" suffix, so attribute must be a
		// valid index into these tables.
		bottomFrame.spriteName = PublicString.elementIconLvString[(int)cardData.attribute] + "_a";
		// Clears any arrow or icon left from earlier use of this pooled button before the screen
		// overlays decide.
		ArrowToggle(string.Empty, false);
		ExpUpIconToggle(false);
		SkillUpIconToggle(false);
		MergeUpIconToggle(false);
		// Default cards always show their level. Other cards show the value for the grid's current
		// sort type, such as HP or sell price.
		if (isDefault)
		{
			SetLvText(SortType.Element);
		}
		else
		{
			SetLvText(MenuSceneSingleton<MenuController>.GetInstance().currentMCO.gridSortType);
		}
		if (frame != null)
		{
			if (!frame.gameObject.activeSelf)
			{
				frame.gameObject.SetActive(true);
			}
			frame.spriteName = PublicString.elementIconFrameString[(int)cardData.attribute];
		}
		if (elementBall != null)
		{
			if (!elementBall.gameObject.activeSelf)
			{
				elementBall.gameObject.SetActive(true);
			}
			elementBall.spriteName = PublicString.elementIconBallString[(int)cardData.attribute];
		}
		if (levelHolder != null)
		{
			// With levels shown, the level holder is visible and the bottom frame hidden.
			// Otherwise the bottom frame takes its place at y -51 for short cards or -101 for tall
			// ones.
			if (isShowLv)
			{
				if (!levelHolder.gameObject.activeSelf)
				{
					levelHolder.gameObject.SetActive(true);
				}
				levelHolder.spriteName = PublicString.elementIconLvString[(int)cardData.attribute];
				if (bottomFrame.gameObject.activeSelf)
				{
					bottomFrame.gameObject.SetActive(false);
				}
			}
			else
			{
				if (levelHolder.gameObject.activeSelf)
				{
					levelHolder.gameObject.SetActive(false);
				}
				if (!bottomFrame.gameObject.activeSelf)
				{
					bottomFrame.gameObject.SetActive(true);
				}
				if (!isLong)
				{
					bottomFrame.gameObject.transform.localPosition = new Vector3(50f, -51f, 0f);
				}
				else
				{
					bottomFrame.gameObject.transform.localPosition = new Vector3(50f, -101f, 0f);
				}
			}
		}
		// Cards with five or more stars draw their frame at depth -2, behind the icon. Others draw
		// it at depth 20, in front.
		if (cardData.monster.star >= 5)
		{
			frame.setDepth(-2);
		}
		else
		{
			frame.setDepth(20);
		}
		if (numberImage.gameObject.activeSelf)
		{
			numberImage.gameObject.SetActive(false);
		}
		if (statusLabel.gameObject.activeSelf)
		{
			statusLabel.gameObject.SetActive(false);
		}
		SetIconColor(PublicColor.DefaultColor);
		// Symbol priority: favourite and top together use entry 0, favourite alone entry 1, top
		// alone entry 2, and neither hides the symbol.
		if (cardData.isFavor && cardData.isTop)
		{
			symbol.spriteName = PublicString.cardButtonSymbolString[0];
			symbol.gameObject.SetActive(true);
		}
		else if (cardData.isFavor)
		{
			symbol.spriteName = PublicString.cardButtonSymbolString[1];
			symbol.gameObject.SetActive(true);
		}
		else if (cardData.isTop)
		{
			symbol.spriteName = PublicString.cardButtonSymbolString[2];
			symbol.gameObject.SetActive(true);
		}
		else
		{
			symbol.gameObject.SetActive(false);
		}
		if (inUseHolder != null && inUseHolder.gameObject.activeSelf)
		{
			inUseHolder.gameObject.SetActive(false);
		}
		// Default cards never show the symbol or the new label and skip every screen overlay.
		if (isDefault)
		{
			if (symbol.gameObject.activeSelf)
			{
				symbol.gameObject.SetActive(false);
			}
			if (goNewLabel.activeSelf)
			{
				goNewLabel.SetActive(false);
			}
			return;
		}
		if (MenuSceneSingleton<MenuController>.GetInstance() == null || MenuSceneSingleton<MenuController>.GetInstance().currentMCO == null)
		{
			return;
		}
		if (isAmplifyBtn)
		{
			return;
		}

        // Screen-specific overlays. Screens without a case keep the default colour.
        switch (MenuSceneSingleton<MenuController>.GetInstance().currentView)
        {
            case MenuContent.Inventory1:
                // Status priority on the main inventory: helper over in-use over new. Only one of
                // these is shown.
                if (MenuSceneSingleton<InventoryController>.GetInstance().isInventory1Show)
                {
                    if (cardData.isHelperCard)
                    {
                        ChangeStatusText(CardStatus.IsHelper);
                    }
                    else if (cardData.isUsing)
                    {
                        ChangeStatusText(CardStatus.IsUsing);
                    }
                    else if (buttonData.isNewCard)
                    {
                        ChangeStatusText(CardStatus.IsNew);
                    }
                    // The merge arrow appears when the monster's series matches any active
                    // merge-growth event value.
                    if (YPData.IsGrowthMergeEvent())
                    {
                        List<ReturnJSONData.LoginData.MergeGrowthEvent> currentMergeGrowthEvent = YPData.GetCurrentMergeGrowthEvent();
                        for (int i = 0; i < currentMergeGrowthEvent.Count; i++)
                        {
                            if (cardData.monster.series == currentMergeGrowthEvent[i].value)
                            {
                                isMergeUp = true;
                                MergeUpIconToggle(true);
                                ArrowToggle("icon_merge_arrow", true);
                            }
                        }
                    }
                    Color color = PublicColor.DefaultColor;
                    // When sorting by evolvability, cards not ready to evolve are dimmed.
                    if (MenuSceneSingleton<FilterSortingController>.GetInstance().currentSortType == SortType.CanEvol)
                    {
                        color = ((!buttonData.card.readyForEvolution) ? PublicColor.CardIconDim : PublicColor.DefaultColor);
                        SetIconColor(color);
                    }
                    else
                    {
                        SetIconColor(color);
                    }
                }
                break;
            case MenuContent.Team2:
                _InitTeamEdit2();
                break;
            case MenuContent.Team3:
                _InitTeamEdit3();
                break;
            case MenuContent.Inventory3:
                _InitInventory3();
                break;
            case MenuContent.Inventory7:
                _InitInventory7();
                break;
            case MenuContent.Inventory9:
                _InitInventory9();
                break;
            case MenuContent.Result2:
                break;
            case MenuContent.ChangeHelper:
                // Only the card that is the user's current helper gets the in-use badge.
                if (cardData.cardId == YPData.userData.helperCardId)
                {
                    ChangeStatusText(CardStatus.IsUsing);
                }
                break;
            case MenuContent.Inventory8:
                _InitHandbook();
                break;
            default:
                SetIconColor(PublicColor.DefaultColor);
                break;
        }
	}

	/// <summary>
	/// Writes the level label for the given sort type. It returns when the card is null, but
	/// buttonData itself must exist. Short labels are cached strings, and numeric stats use comma
	/// formatting.
	/// </summary>
	public void SetLvText(SortType type)
	{
		Card card = buttonData.card;
		if (card == null)
		{
			return;
		}
		levelLabel.applyGradient = ((!buttonData.isNewCard) ? false : false);
		switch (type)
		{
		case SortType.Element:
		default:
			if (card.level != card.monster.maxLevel)
			{
				// The index is clamped to the cached string table, so a level past the table's end
				// shows its last entry instead of throwing.
				string text = "Lv." + PublicString.intStringArr[Mathf.Max(0, Mathf.Min(card.level, PublicString.intStringArr.Length - 1))];
				// The text is reassigned only when it differs, which avoids needless label
				// rebuilds when pooled buttons are re-initialized.
				if (levelLabel.text != text)
				{
					levelLabel.text = text;
				}
				levelLabel.color = Color.white;
			}
			else
			{
				if (levelLabel.text != _maxLevelText)
				{
					levelLabel.text = _maxLevelText;
				}
				levelLabel.color = PublicColor.levelYellow;
			}
			break;
		case SortType.Life:
			levelLabel.text = PublicString.ToCommaString(card.hp);
			levelLabel.color = Color.green;
			break;
		case SortType.Attack:
			levelLabel.text = PublicString.ToCommaString(card.attack);
			levelLabel.color = Color.green;
			break;
		case SortType.Recover:
			levelLabel.text = PublicString.ToCommaString(card.recover);
			levelLabel.color = Color.green;
			break;
		case SortType.TeamCost:
			levelLabel.text = card.teamSize.ToString();
			levelLabel.color = Color.green;
			break;
		case SortType.Race:
			levelLabel.text = LM.Text("LABEL_RACE_" + card.race, TranslationTable.MCSV);
			levelLabel.color = Color.green;
			break;
		case SortType.Rare:
			levelLabel.text = PublicString.intStringArr[card.monster.star];
			levelLabel.color = Color.green;
			break;
		// Also copies the text to toolIconLabel, which the handbook placeholder shows.
		case SortType.MonsterId:
			levelLabel.text = "No. " + card.monsterId;
			toolIconLabel.text = levelLabel.text;
			levelLabel.color = Color.white;
			break;
		case SortType.UpgradeExp:
		{
			int num;
			// Same-attribute material on the upgrade screen is worth 1.5 times its merge exp,
			// truncated. For example, 1000 becomes 1500 and 333 becomes 499.
			if (MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Inventory3 && card.attribute == MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.attribute)
			{
				num = (int)((float)card.mergeExp * 1.5f);
			}
			else
			{
				num = card.mergeExp;
			}
			levelLabel.text = PublicString.ToCommaString(num);
			levelLabel.color = Color.green;
			break;
		}
		case SortType.SellPrice:
			levelLabel.text = PublicString.ToCommaString(card.sellCoin);
			levelLabel.color = PublicColor.levelYellow;
			break;
		case SortType.AmplifyPoint:
		{
			// Shows 0 when no amplification UI instance exists.
			int value = ((!(AmplificationUI.GetInstance() != null)) ? 0 : AmplificationUI.GetInstance().GetAmplifyPoint(card));
			levelLabel.text = LM.Text("LABEL_AMPLIFYPOINT", TranslationTable.MCSV) + ": " + PublicString.ToCommaString(value);
			levelLabel.color = PublicColor.levelYellow;
			break;
		}
		}
	}

	/// <summary>
	/// Points monsterIcon at the right atlas and sprite for the card, sizes the collider and shows
	/// the amplify level. It returns early for a null card, a missing icon or monster id 0. When
	/// the sheet id is missing from the chosen dictionary, the current atlas is kept.
	/// </summary>
	public void ChangeMonsterIcon(Card cardData, MonsterIconType iconType = MonsterIconType.Normal, bool isLong = false)
	{
		if (monsterIcon == null || cardData == null || cardData.monsterId == 0)
		{
			return;
		}
		// The sprite sheet id selects the atlas and is also used as the icon depth below, so icons
		// from the same sheet share a depth.
		int monsterSpriteSheetId = GameMaths.GetMonsterSpriteSheetId(cardData.monsterId);
		if (!isLong)
		{
			switch (iconType)
			{
			case MonsterIconType.Normal:
				if (ResourcesManager.GetInstance() != null && ResourcesManager.GetInstance().monsterAtlasDic.ContainsKey(monsterSpriteSheetId))
				{
					monsterIcon.atlas = ResourcesManager.GetInstance().monsterAtlasDic[monsterSpriteSheetId];
				}
				break;
			case MonsterIconType.ListView:
				if (MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().listViewMonsterIconDic.ContainsKey(monsterSpriteSheetId))
				{
					monsterIcon.atlas = MenuSceneSingleton<MenuController>.GetInstance().listViewMonsterIconDic[monsterSpriteSheetId];
				}
				break;
			}
		}
		else if (MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().longMonsterIconDic.ContainsKey(monsterSpriteSheetId))
		{
			monsterIcon.atlas = MenuSceneSingleton<MenuController>.GetInstance().longMonsterIconDic[monsterSpriteSheetId];
		}
		// The sprite name and size follow the _isLong field set by Init, not the isLong parameter.
		// Short icons use the monster id, and tall ones add "_full".
		if (!_isLong)
		{
			monsterIcon.spriteName = cardData.monster.id.ToString();
			monsterIcon.height = 100;
			collider.size = ((buttonData != null && buttonData.type == CardButtonType.ListView) ? new Vector3(100f, 100f, 1f) : new Vector3(130f, 130f, 1f));
		}
		else
		{
			monsterIcon.spriteName = cardData.monster.id + "_full";
			monsterIcon.height = 200;
			collider.size = new Vector3(130f, 230f, 1f);
		}
		monsterIcon.setDepth(monsterSpriteSheetId);
		Vector3 vector = new Vector3(46f, -33f, 0f);
		Vector3 vector2 = new Vector3(46f, 34f, 0f);
		Vector3 vector3 = new Vector3(46f, 83f, 0f);
		// The amplify level shows only when it is above zero, and never for empty, remove or
		// helper slots. It sits at (46, 83) on tall cards, (46, 34) on the upgrade screen and (46,
		// -33) elsewhere, and currentMCO must be set.
		if (buttonData != null && buttonData.card != null && buttonData.type != CardButtonType.Empty && buttonData.type != CardButtonType.Remove && buttonData.type != CardButtonType.HelperMonster)
		{
			if (lblApLevel != null)
			{
				lblApLevel.gameObject.SetActive(buttonData.card.totalApLevel > 0);
				lblApLevel.text = "+" + buttonData.card.totalApLevel;
				if (isLong)
				{
					lblApLevel.transform.localPosition = vector3;
				}
				else if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content == MenuContent.Inventory3)
				{
					lblApLevel.transform.localPosition = vector2;
				}
				else
				{
					lblApLevel.transform.localPosition = vector;
				}
			}
		}
		else if (lblApLevel != null)
		{
			lblApLevel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Team-edit screen for picking members. Cards already in the team are dimmed and numbered by
	/// slot key plus one, so key 0 shows "1". A cost check follows.
	/// </summary>
	private void _InitTeamEdit2()
	{
		if (buttonData.isContainsTeam)
		{
			numberImage.spriteName = "icon_number_blue";
			int num = MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.FirstOrDefaultKey((int index, int id) => id == buttonData.card.cardId) + 1;
			numberImage.gameObject.SetActive(true);
			SetIconColor(PublicColor.CardIconDim);
			numberImage.gameObject.SetActive(true);
			numberLabel.text = num.ToString();
			isSelected = true;
		}
		else
		{
			numberImage.gameObject.SetActive(false);
			SetIconColor(PublicColor.DefaultColor);
		}
		// Example: team cost 40 plus a card costing 8 exceeds a limit of 45, so the card is
		// dimmed. It reads "no cost" only if the team has fewer than 5 members and the card is not
		// already in it.
		if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamSize + buttonData.card.teamSize > YPData.userData.maxTeamSize)
		{
			if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.Count < 5 && !buttonData.isContainsTeam)
			{
				ChangeStatusText(CardStatus.NoSize);
			}
			else
			{
				ChangeStatusText(CardStatus.Nothing);
			}
			SetIconColor(PublicColor.CardIconDim);
		}
		else if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.Count >= 5)
		{
			SetIconColor(PublicColor.CardIconDim);
		}
	}

	/// <summary>
	/// Team-edit screen for replacing one member. Cards already in the team are marked in use. For
	/// others, the cost check swaps out the selected slot's member when that slot is filled.
	/// </summary>
	private void _InitTeamEdit3()
	{
		numberImage.gameObject.SetActive(false);
		SetIconColor(PublicColor.DefaultColor);
		if (buttonData.isContainsTeam)
		{
			SetIconColor(PublicColor.CardIconDim);
			ChangeStatusText(CardStatus.IsUsing);
			return;
		}
		int tempTeamSize = MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamSize;
		if (MenuSceneSingleton<TeamEditController>.GetInstance().isContainsKey)
		{
			// Example: team cost 40, replaced member 10, candidate 12 and a limit of 45 give 40 -
			// 10 + 12 = 42, which fits, so the card keeps its normal colour.
			int key = MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic[MenuSceneSingleton<TeamEditController>.GetInstance().selectedMemberIndex];
			int teamSize = YPData.userData.cardDic[key].monster.teamSize;
			if (tempTeamSize - teamSize + buttonData.card.monster.teamSize > YPData.userData.maxTeamSize)
			{
				ChangeStatusText(CardStatus.NoSize);
				SetIconColor(PublicColor.CardIconDim);
			}
			else
			{
				SetIconColor(PublicColor.DefaultColor);
			}
		}
		else if (tempTeamSize + buttonData.card.monster.teamSize > YPData.userData.maxTeamSize)
		{
			ChangeStatusText(CardStatus.NoSize);
			SetIconColor(PublicColor.CardIconDim);
		}
		else
		{
			SetIconColor(PublicColor.DefaultColor);
		}
	}

	/// <summary>
	/// Combined team-edit logic keyed on currentMCO.content, built from the same cost rules as
	/// _InitTeamEdit2 and _InitTeamEdit3. It ends by dimming any card already in the team.
	/// </summary>
	private void _InitTeamEdit()
	{
		if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content == MenuContent.Team2 && MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.ContainsValue(buttonData.card.cardId))
		{
			numberImage.spriteName = "icon_number_blue";
			int num = MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.FirstOrDefaultKey((int index, int id) => id == buttonData.card.cardId) + 1;
			numberImage.gameObject.SetActive(true);
			SetIconColor(PublicColor.CardIconDim);
			numberImage.gameObject.SetActive(true);
			numberLabel.text = num.ToString();
		}
		else
		{
			numberImage.gameObject.SetActive(false);
			SetIconColor(PublicColor.DefaultColor);
		}
		if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content == MenuContent.Team2 && MenuSceneSingleton<TeamEditController>.GetInstance().GetTempDicTeamSize() + buttonData.card.teamSize > YPData.userData.maxTeamSize)
		{
			if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.Count < 5)
			{
				ChangeStatusText(CardStatus.NoSize);
			}
			else
			{
				ChangeStatusText(CardStatus.Nothing);
			}
			SetIconColor(PublicColor.CardIconDim);
		}
		else if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content == MenuContent.Team3)
		{
			if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.ContainsKey(MenuSceneSingleton<TeamEditController>.GetInstance().selectedMemberIndex))
			{
				int key = MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic[MenuSceneSingleton<TeamEditController>.GetInstance().selectedMemberIndex];
				int teamSize = YPData.userData.cardDic[key].monster.teamSize;
				if (MenuSceneSingleton<TeamEditController>.GetInstance().GetTempDicTeamSize() - teamSize + buttonData.card.monster.teamSize > YPData.userData.maxTeamSize)
				{
					ChangeStatusText(CardStatus.NoSize);
					SetIconColor(PublicColor.CardIconDim);
				}
				else
				{
					SetIconColor(PublicColor.DefaultColor);
				}
			}
			else if (MenuSceneSingleton<TeamEditController>.GetInstance().GetTempDicTeamSize() + buttonData.card.monster.teamSize > YPData.userData.maxTeamSize)
			{
				ChangeStatusText(CardStatus.NoSize);
				SetIconColor(PublicColor.CardIconDim);
			}
			else
			{
				SetIconColor(PublicColor.DefaultColor);
			}
		}
		else if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.Count >= 5)
		{
			SetIconColor(PublicColor.CardIconDim);
		}
		if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.ContainsValue(buttonData.card.cardId))
		{
			SetIconColor(PublicColor.CardIconDim);
		}
	}

	/// <summary>
	/// Upgrade-material screen: flags each card as a skill match, an exp boost or a recommended exp
	/// material for the selected card, shows the matching icon and arrow, and numbers cards already
	/// chosen. Both cards must have at least one active skill.
	/// </summary>
	private void _InitInventory3()
	{
		ArrowToggle(string.Empty, false);
		ExpUpIconToggle(false);
		SkillUpIconToggle(false);
		MergeUpIconToggle(false);
		// A skill match needs the selected card to have a non-zero first active skill and this
		// card to share it. Monster id 269 is excluded from both the skill and the upgrade-race
		// checks.
		if (MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId != 0 && buttonData.card.activeSkillList[0].skillId == MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.activeSkillList[0].skillId && buttonData.card.monsterId != 269)
		{
			isSkillUp = true;
		}
		if (buttonData.card.monsterId != 269 && buttonData.card.race == RacialType.Upgrade)
		{
			isExpUp = false;
			isRecommendExp = true;
			if (buttonData.card.monsterId != 269 && buttonData.card.attribute == MenuSceneSingleton<InventoryController>.GetInstance().selectedCard.attribute)
			{
				isExpUp = true;
				isRecommendExp = false;
			}
		}
		// Cards the inventory controller lists as recommended are always shown as recommended,
		// never as an exp boost.
		if (MenuSceneSingleton<InventoryController>.GetInstance().IsRecommandExp(buttonData.card.monsterId) || MenuSceneSingleton<InventoryController>.GetInstance().IsRecommandExp2(buttonData.card.monsterId))
		{
			isExpUp = false;
			isRecommendExp = true;
		}
		// Display priority: a skill match together with any exp flag shows the skill arrow,
		// recommended exp shows only the exp icon, an exp boost shows the exp icon and arrow, and
		// a skill match alone shows the skill arrow.
		if ((isExpUp || isRecommendExp) && isSkillUp)
		{
			SkillUpIconToggle(true);
			ArrowToggle("icon_skill_arrow", true);
			ExpUpIconToggle(false);
			MergeUpIconToggle(false);
		}
		else if (isRecommendExp)
		{
			ExpUpIconToggle(true);
			SkillUpIconToggle(false);
			ArrowToggle(string.Empty, false);
			MergeUpIconToggle(false);
		}
		else if (isExpUp)
		{
			ExpUpIconToggle(true);
			ArrowToggle("icon_exp_arrow", true);
			SkillUpIconToggle(false);
			MergeUpIconToggle(false);
		}
		else if (isSkillUp)
		{
			SkillUpIconToggle(true);
			ArrowToggle("icon_skill_arrow", true);
			ExpUpIconToggle(false);
			MergeUpIconToggle(false);
		}
		if (MenuSceneSingleton<InventoryController>.GetInstance().materialDic.ContainsValue(buttonData.card.cardId))
		{
			numberImage.spriteName = "icon_number_blue";
			numberImage.gameObject.SetActive(true);
			int num = MenuSceneSingleton<InventoryController>.GetInstance().materialDic.FirstOrDefaultKey((int index, int id) => id == buttonData.card.cardId) + 1;
			SetIconColor(PublicColor.CardIconDim);
			numberImage.alpha = 1f;
			numberLabel.text = num.ToString();
			isSelected = true;
		}
		else
		{
			SetIconColor(PublicColor.DefaultColor);
		}
		// At 5 chosen materials, every card is dimmed, chosen or not.
		if (MenuSceneSingleton<InventoryController>.GetInstance().materialDic.Count >= 5)
		{
			SetIconColor(PublicColor.CardIconDim);
		}
	}

	/// <summary>
	/// Sell or removal screen: chosen cards get a red badge numbered by list position plus one, and
	/// 10 choices dim every card.
	/// </summary>
	private void _InitInventory7()
	{
		if (MenuSceneSingleton<InventoryController>.GetInstance().removeCardIdList.Contains(buttonData.card.cardId))
		{
			numberImage.spriteName = "icon_number_red";
			numberImage.gameObject.SetActive(true);
			int num = MenuSceneSingleton<InventoryController>.GetInstance().removeCardIdList.FindIndex((int id) => id == buttonData.card.cardId) + 1;
			SetIconColor(PublicColor.CardIconDim);
			numberImage.alpha = 1f;
			numberLabel.text = num.ToString();
			isSelected = true;
		}
		else
		{
			SetIconColor(PublicColor.DefaultColor);
		}
		if (MenuSceneSingleton<InventoryController>.GetInstance().removeCardIdList.Count >= 10)
		{
			SetIconColor(PublicColor.CardIconDim);
		}
	}

	/// <summary>
	/// Amplify screen: chosen cards get a red badge numbered by list position plus one, and 10
	/// choices dim every card.
	/// </summary>
	private void _InitInventory9()
	{
		if (MenuSceneSingleton<InventoryController>.GetInstance().amplifyCardIdList.Contains(buttonData.card.cardId))
		{
			numberImage.spriteName = "icon_number_red";
			numberImage.gameObject.SetActive(true);
			int num = MenuSceneSingleton<InventoryController>.GetInstance().amplifyCardIdList.FindIndex((int id) => id == buttonData.card.cardId) + 1;
			SetIconColor(PublicColor.CardIconDim);
			numberImage.alpha = 1f;
			numberLabel.text = num.ToString();
			isSelected = true;
		}
		else
		{
			SetIconColor(PublicColor.DefaultColor);
		}
		if (MenuSceneSingleton<InventoryController>.GetInstance().amplifyCardIdList.Count >= 10)
		{
			SetIconColor(PublicColor.CardIconDim);
		}
	}

	/// <summary>
	/// Handbook: found monsters keep full colour and others are dimmed. The label always shows the
	/// monster number.
	/// </summary>
	private void _InitHandbook()
	{
		if (buttonData.collection == CardButtonData.Collection.Found)
		{
			SetIconColor(PublicColor.DefaultColor);
		}
		else
		{
			SetIconColor(PublicColor.CardIconDim);
		}
		SetLvText(SortType.MonsterId);
	}

	/// <summary>
	/// Switches the level label to blinking skill info. Each call adds another subscription to the
	/// global delegate, while Init, ResetUI and OnEnable remove one, so call it once per Init.
	/// </summary>
	public void ShowSkillInfo()
	{
		_isShowSkillCD = true;
		levelLabel.gameObject.SetActive(true);
		AnimationHelper.globalAlphaDelegate += ChangeSkillInfoText;
		ChangeSkillInfoText();
	}

	/// <summary>
	/// Called on each global blink. It alternates between the skill level and progress within that
	/// level, using CardView's cumulative level-up table.
	/// </summary>
	public void ChangeSkillInfoText()
	{
		levelLabel.color = PublicColor.DefaultColor;
		if (AnimationHelper.globalBool)
		{
			if (levelLabel != null && buttonData != null)
			{
				levelLabel.text = "Skill Lv." + buttonData.card.activeSkillLevel;
			}
		}
		else if (levelLabel != null && buttonData != null)
		{
			if (buttonData.card.activeSkillLevel == buttonData.card.activeSkillMaxLevel(0))
			{
				levelLabel.text = "MAX";
			}
			else if (buttonData.card.activeSkillLevel == 1)
			{
				levelLabel.text = "0 / 1";
			}
			else
			{
				// Progress is exp minus the table value for the current level over the gap to the
				// next level. With table 0, 100, 250, level 2 and exp 180, this shows "80 / 150".
				levelLabel.text = buttonData.card.activeSkillExp - MenuSceneSingleton<CardView>.GetInstance().activeSkillLvUpTable[buttonData.card.activeSkillLevel - 1] + " / " + (MenuSceneSingleton<CardView>.GetInstance().activeSkillLvUpTable[buttonData.card.activeSkillLevel] - MenuSceneSingleton<CardView>.GetInstance().activeSkillLvUpTable[buttonData.card.activeSkillLevel - 1]);
			}
		}
	}

	/// <summary>
	/// Lighter init for list views: no type dispatch, and cardButtonData may be null. ResetUI hides
	/// the overlays before the icon is drawn from the list-view atlas.
	/// </summary>
	public void InitListView(CardButtonData cardButtonData, SimpleCallback callback = null)
	{
		buttonData = cardButtonData;
		onClickCallback = callback;
		if (buttonData != null && buttonData.card != null)
		{
			Watchdog.Log("InitListView buttonData id: " + buttonData.card.cardId + " monster id: " + buttonData.card.monsterId);
		}
		ResetUI();
		if (cardButtonData != null)
		{
			ChangeMonsterIcon(cardButtonData.card, MonsterIconType.ListView);
		}
		if (monsterIcon != null && monsterIcon.gameObject != null)
		{
			monsterIcon.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Resets statusLabel to hidden and red and hides the holder and second label, then applies one
	/// status. Afterwards, on short cards, it moves the amplify label up to (46, 34) while
	/// statusLabel is visible and back to (46, -33) otherwise so the two do not overlap.
	/// </summary>
	public void ChangeStatusText(CardStatus status)
	{
		statusLabel.gameObject.SetActive(false);
		inUseHolder.gameObject.SetActive(false);
		_tempColor.r = Color.red.r;
		_tempColor.b = Color.red.b;
		_tempColor.g = Color.red.g;
		_tempColor.a = 1f;
		statusLabel.color = _tempColor;
		statusLabel2.gameObject.SetActive(false);
		switch (status)
		{
		case CardStatus.IsHelper:
			statusLabel2.text = LM.Text("LABEL_REPRESENT", TranslationTable.MCSV);
			statusLabel.gameObject.SetActive(false);
			statusLabel2.gameObject.SetActive(true);
			inUseHolder.gameObject.SetActive(true);
			newSprite.gameObject.SetActive(false);
			newSpriteGlow.gameObject.SetActive(false);
			break;
		case CardStatus.IsUsing:
			statusLabel.gameObject.SetActive(false);
			inUseHolder.gameObject.SetActive(true);
			inUseSprite.gameObject.SetActive(true);
			newSprite.gameObject.SetActive(false);
			newSpriteGlow.gameObject.SetActive(false);
			break;
		case CardStatus.IsNew:
			statusLabel.gameObject.SetActive(false);
			inUseHolder.gameObject.SetActive(true);
			inUseSprite.gameObject.SetActive(false);
			newSprite.gameObject.SetActive(true);
			newSpriteGlow.gameObject.SetActive(false);
			break;
		case CardStatus.NoSize:
			statusLabel.text = LM.Text("ERROR_NOCOST", TranslationTable.MCSV);
			statusLabel.color = Color.red;
			statusLabel.gameObject.SetActive(true);
			break;
		case CardStatus.CD:
			// The cooldown is shown only while it is above zero. Otherwise the label stays hidden
			// from the reset above.
			if (buttonData.card.activeSkillCoolDown(0) > 0)
			{
				statusLabel.text = "CP: " + buttonData.card.activeSkillCoolDownString(0);
				statusLabel.color = Color.yellow;
				statusLabel.gameObject.SetActive(true);
			}
			break;
		case CardStatus.Nothing:
			statusLabel.gameObject.SetActive(false);
			break;
		}
		Vector3 vector = new Vector3(46f, -33f, 0f);
		Vector3 vector2 = new Vector3(46f, 34f, 0f);
		if (!_isLong)
		{
			if (statusLabel.gameObject.activeSelf)
			{
				if (lblApLevel != null)
				{
					lblApLevel.transform.localPosition = vector2;
				}
			}
			else if (lblApLevel != null)
			{
				lblApLevel.transform.localPosition = vector;
			}
		}
	}

	/// <summary>
	/// Shows only the monster icon, hiding frame, badge, status and level. ResetUI and
	/// ChangeMonsterIcon run before buttonData is replaced, so their empty-card and AP-label checks
	/// read the previous data.
	/// </summary>
	public void InitIconOnly(CardButtonData btnData, SimpleCallback callback = null)
	{
		ResetUI();
		frame.gameObject.SetActive(false);
		numberImage.gameObject.SetActive(false);
		statusLabel.gameObject.SetActive(false);
		levelHolder.gameObject.SetActive(false);
		ChangeMonsterIcon(btnData.card);
		buttonData = btnData;
		onClickCallback = callback;
	}

	/// <summary>
	/// Data is cleared before ResetUI, so ResetUI's empty-card test fails and the tool icon is
	/// hidden too.
	/// </summary>
	public void ClearData()
	{
		buttonData = null;
		onClickCallback = null;
		ResetUI();
	}

	/// <summary>
	/// Returns a pooled button to a blank state: drops selection and the skill-info subscription
	/// and hides every overlay, frame and label. The monster icon is left active but recoloured to
	/// default. The tool icon stays visible only for the unfound-handbook placeholder.
	/// </summary>
	public void ResetUI()
	{
		isSelected = false;
		if (_isShowSkillCD)
		{
			AnimationHelper.globalAlphaDelegate -= ChangeSkillInfoText;
			_isShowSkillCD = false;
		}
		monsterIcon.color = PublicColor.DefaultColor;
		if (lblApLevel != null)
		{
			lblApLevel.gameObject.SetActive(false);
		}
		if (inUseHolder.gameObject.activeSelf)
		{
			inUseHolder.gameObject.SetActive(false);
		}
		if (goNewLabel.activeSelf)
		{
			goNewLabel.SetActive(false);
		}
		ArrowToggle(string.Empty, false);
		MergeUpIconToggle(false);
		ExpUpIconToggle(false);
		SkillUpIconToggle(false);
		if (statusLabel2.gameObject.activeSelf)
		{
			statusLabel2.gameObject.SetActive(false);
		}
		if (bottomFrame.gameObject.activeSelf)
		{
			bottomFrame.gameObject.SetActive(false);
		}
		if (numberImage != null && numberImage.gameObject.activeSelf)
		{
			numberImage.gameObject.SetActive(false);
		}
		if (statusLabel != null && statusLabel.gameObject.activeSelf)
		{
			statusLabel.gameObject.SetActive(false);
		}
		if (levelHolder != null && levelHolder.gameObject.activeSelf)
		{
			levelHolder.gameObject.SetActive(false);
		}
		if (elementBall != null && elementBall.gameObject.activeSelf)
		{
			elementBall.gameObject.SetActive(false);
		}
		if (frame != null && frame.gameObject.activeSelf)
		{
			frame.gameObject.SetActive(false);
		}
		if (toolIconLabel.gameObject.activeSelf)
		{
			toolIconLabel.gameObject.SetActive(false);
		}
		if (buttonData == null || buttonData.card == null || !isEmptyCard(buttonData.card.monsterId))
		{
			if (toolIcon != null && toolIcon.gameObject.activeSelf)
			{
				toolIcon.gameObject.SetActive(false);
			}
		}
		if (systemMailIcon == null)
		{
			// Looked up once by path under UIPart and cached in the field.
			systemMailIcon = base.transform.PathComponent<UISprite>("UIPart", "SystemMailIcon");
		}
		systemMailIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// Tints the card parts for dimming. The frame keeps its own alpha, while the element ball,
	/// level holder, icon and overlay sprites take the full colour, alpha included.
	/// </summary>
	public void SetIconColor(Color color)
	{
		if (frame != null)
		{
			frame.color = new Color(color.r, color.g, color.b, frame.color.a);
		}
		elementBall.color = color;
		levelHolder.color = color;
		monsterIcon.color = color;
		if (goExpUp != null)
		{
			UISprite component = goExpUp.gameObject.GetComponent<UISprite>();
			if (component != null)
			{
				component.color = color;
			}
		}
		if (goSkillUp != null)
		{
			UISprite component2 = goSkillUp.gameObject.GetComponent<UISprite>();
			if (component2 != null)
			{
				component2.color = color;
			}
		}
		if (goArrowUp != null)
		{
			UISprite component3 = goArrowUp.gameObject.GetComponent<UISprite>();
			if (component3 != null)
			{
				component3.color = color;
			}
		}
	}

	/// <summary>
	/// NGUI tap handler. It needs buttonData, plays Cancel or Click, then routes the tap. A
	/// callback runs for normal buttons while no card view is showing. Grid buttons with a card go
	/// through PreLoadCVScene, and grid buttons without a card are sent to the grid controller
	/// directly. Amplify buttons notify the material box.
	/// </summary>
	public void OnClick()
	{
		if (buttonData == null)
		{
			return;
		}
		if (buttonData.card != null)
		{
			Debug.Log("skillExp == " + buttonData.card.activeSkillExp);
			Debug.Log("skillLv == " + buttonData.card.activeSkillLevel);
		}
		// An empty amplify slot opens material selection without playing a sound.
		if (buttonData.type == CardButtonType.Empty && isAmplifyBtn)
		{
			if (AmplificationUI.GetInstance() != null)
			{
				AmplificationUI.GetInstance().OnMaterialBoxClicked();
			}
			return;
		}
		if (buttonData.type == CardButtonType.Remove || isSelected)
		{
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Cancel);
		}
		else
		{
			BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
		}
		if (onClickCallback != null && !MenuSceneSingleton<CardView>.GetInstance().isShowing && !isGridViewBtn)
		{
			onClickCallback.SendCallback();
		}
		else if (buttonData.card != null && isGridViewBtn && !MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{
			if (_isOK2Open)
			{
				_isOK2Open = false;
				PreLoadCVScene();
			}
		}
		else if (isGridViewBtn && !MenuSceneSingleton<CardView>.GetInstance().isShowing)
		{
			CardGridController.GetInstance().GridCardSelected(buttonData);
		}
		else if (isAmplifyBtn && AmplificationUI.GetInstance() != null)
		{
			AmplificationUI.GetInstance().OnMaterialBoxClicked();
		}
	}

	/// <summary>
	/// GridCardSelected runs synchronously, so _isOK2Open is restored before OnClick returns.
	/// </summary>
	private void PreLoadCVScene()
	{
		CardGridController.GetInstance().GridCardSelected(buttonData);
		_isOK2Open = true;
	}

	/// <summary>
	/// NGUI press handler. Release clears the timer, loading flag, drag state and lastPos. Press
	/// records the pointer position. The scroll view's drag callbacks are replaced with this
	/// button's handlers only when onDragStarted already holds a delegate.
	/// </summary>
	public void OnPress(bool isDown)
	{
		_isPress = isDown;
		if (!_isPress)
		{
			_timer = 0f;
			_isMonLoading = false;
			_isDrag = false;
			isDragging = false;
			lastPos = Vector2.zero;
		}
		else
		{
			lastPos = UICamera.lastEventPosition;
			if (scrollView != null && scrollView.onDragStarted != null)
			{
				scrollView.onDragStarted = OnDragStartedNGUI;
				scrollView.onDragFinished = OnDragFinishedNGUI;
			}
		}
	}

	public void PlayLightEffect()
	{
		StartCoroutine(_StartPlayLightEffect());
	}

	/// <summary>
	/// Spawns a copy of the light effect at the button, grows its first child from 0 to 3 over 0.4
	/// s, shrinks it back to 0, then destroys the copy. The prefab must have at least one child.
	/// </summary>
	private IEnumerator _StartPlayLightEffect()
	{
		if ((bool)goLightEffect)
		{
			GameObject expEff = UnityEngine.Object.Instantiate(goLightEffect);
			expEff.transform.position = base.gameObject.transform.position;
			expEff.transform.GetChild(0).localScale = new Vector3(0f, 0f, 0f);
			Hashtable table1 = MHTween.TableSet7(new Vector3(3f, 3f, 3f), 0.4f, GoEaseType.CubicOut);
			MHTween.Do(expEff.transform.GetChild(0).gameObject, TweenAction.ScaleTo, table1);
			yield return CoroutineReturnHelper.shortWait0040;
			Hashtable table2 = MHTween.TableSet7(new Vector3(0f, 0f, 0f), 0.4f, GoEaseType.CubicOut);
			MHTween.Do(expEff.transform.GetChild(0).gameObject, TweenAction.ScaleTo, table2);
			yield return CoroutineReturnHelper.shortWait0100;
			UnityEngine.Object.Destroy(expEff);
		}
		yield return null;
	}

	public void PlayScaleEffect()
	{
		StartCoroutine(_StartPlayScaleEffect());
	}

	/// <summary>
	/// Pulse: scales the button to 1.6 over 0.3 s, waits briefly, then returns to 1 over 0.25 s.
	/// </summary>
	private IEnumerator _StartPlayScaleEffect()
	{
		Hashtable table1 = MHTween.TableSet7(new Vector3(1.6f, 1.6f, 1.6f), 0.3f, GoEaseType.CubicOut);
		MHTween.Do(base.gameObject, TweenAction.ScaleTo, table1);
		yield return CoroutineReturnHelper.shortWait0030;
		Hashtable table2 = MHTween.TableSet7(new Vector3(1f, 1f, 1f), 0.25f, GoEaseType.CubicOut);
		MHTween.Do(base.gameObject, TweenAction.ScaleTo, table2);
		yield return null;
	}

	public void PlayExpEffect()
	{
		StartCoroutine(_StartPlayExpEffect());
	}

	/// <summary>
	/// Spawns an active copy of the exp effect at the button's position at scale 0.15.
	/// </summary>
	private IEnumerator _StartPlayExpEffect()
	{
		if ((bool)goExpEffect)
		{
			GameObject expEff = UnityEngine.Object.Instantiate(goExpEffect);
			expEff.transform.position = base.gameObject.transform.position;
			expEff.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
			expEff.SetActive(true);
		}
		yield return null;
	}

	/// <summary>
	/// Builds the screen-space origin the card view opens from and picks single or list mode. The
	/// origin sums the local positions of the button and each ancestor without applying their scale
	/// or rotation. For example, (10, 0) under (100, 50) under (0, -20) gives (110, 30).
	/// </summary>
	private void _InitCardView()
	{
		Vector3 origin = base.transform.localPosition;
		for (Transform parent = base.transform.parent; parent != null; parent = parent.parent)
		{
			origin += parent.localPosition;
		}
		// Helper cards always open alone, whatever screen is showing.
		if (buttonData.type == CardButtonType.HelperMonster)
		{
			StartCoroutine(_ShowCardViewSingle(buttonData.card, true, origin));
			return;
		}
		switch (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content)
		{
		case MenuContent.Team1:
		case MenuContent.Team2:
		case MenuContent.Team3:
		case MenuContent.Inventory2:
		case MenuContent.Inventory3:
		case MenuContent.Quest4:
		case MenuContent.Quest5:
		case MenuContent.ChangeHelper:
		case MenuContent.Social4:
		default:
			StartCoroutine(_ShowCardViewSingle(buttonData.card, true, origin));
			break;
		case MenuContent.Inventory1:
		{
			// On the main inventory the view can page through every Monster entry in the grid that
			// is flagged isList. The start index is found by reference, and it is -1 if this card
			// is not among them.
			List<Card> list = new List<Card>();
			List<CardButtonData> gridCardList = CardGridController.GetInstance().gridView.gridCardList;
			for (int i = 0; i < gridCardList.Count; i++)
			{
				if (gridCardList[i].type == CardButtonType.Monster && gridCardList[i].isList)
				{
					list.Add(gridCardList[i].card);
				}
			}
			int index = list.FindIndex((Card c) => c == buttonData.card);
			StartCoroutine(_ShowCardViewList(list, index, origin));
			break;
		}
		}
	}

	public IEnumerator _ShowCardViewList(List<Card> list, int index, Vector3 origin)
	{
		BaseSingleton<MarqueeMessage>.GetInstance().Close();
		Debug.Log("CardButton: _ShowCardViewList CardId == " + buttonData.card.cardId);
		MenuSceneSingleton<CardView>.GetInstance().InitWithCardList(list, index, isLongPress: true, origin);
		yield return 1;
	}

	/// <summary>
	/// Makes sure the battle scene id used for previews is ready and loaded before CardView.Init.
	/// Monsters on the king-boss list use 900 and others 901.
	/// </summary>
	public IEnumerator _ShowCardViewSingle(Card card, bool isLongPress, Vector3 origin)
	{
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
		MenuSceneSingleton<CardView>.GetInstance().Init(card, isLongPress, origin);
		yield return 1;
	}

	/// <summary>
	/// Blink handler that alternates between the exp icon and the skill icon with the skill arrow.
	/// The arrow sprite is kept in both phases and only its alpha changes.
	/// </summary>
	public void ChangeExpIcon()
	{
		if (AnimationHelper.globalBool)
		{
			ExpUpIconToggle(true);
			SkillUpIconToggle(false);
			ArrowToggle("icon_skill_arrow", false);
			MergeUpIconToggle(false);
		}
		else
		{
			SkillUpIconToggle(true);
			ExpUpIconToggle(false);
			ArrowToggle("icon_skill_arrow", true);
			MergeUpIconToggle(false);
		}
	}

	/// <summary>
	/// Fades mainWidget in or out over 0.25 s. Calls made while a fade is running are dropped, not
	/// queued.
	/// </summary>
	public void Fade(InOrOut inOrOut)
	{
		if (!_isAnimation)
		{
			if (inOrOut == InOrOut.In)
			{
				_isAnimation = true;
				AnimationHelper.FadeUIWidget(mainWidget, 0f, 1f, 0.25f, 0f, EaseType.Default, GameTools.CreateCallback(delegate
				{
					_isAnimation = false;
				}));
			}
			else
			{
				_isAnimation = true;
				AnimationHelper.FadeUIWidget(mainWidget, 1f, 0f, 0.25f, 0f, EaseType.Default, GameTools.CreateCallback(delegate
				{
					_isAnimation = false;
				}));
			}
		}
	}

	private void ExpUpIconToggle(bool _true)
	{
		if (!(goExpUp == null))
		{
			goExpUp.SetActive(_true);
		}
	}

	private void SkillUpIconToggle(bool _true)
	{
		if (!(goSkillUp == null))
		{
			goSkillUp.SetActive(_true);
		}
	}

	private void MergeUpIconToggle(bool _true)
	{
		if (!(goMergeUp == null))
		{
			goMergeUp.SetActive(_true);
		}
	}

	/// <summary>
	/// Hides the arrow through alpha and leaves its object active, so a running position tween
	/// keeps its component while the arrow is invisible.
	/// </summary>
	private void ArrowToggle(string _spriteName, bool _true)
	{
		if (!(goArrowUp == null))
		{
			UISprite component = goArrowUp.GetComponent<UISprite>();
			if (component != null)
			{
				component.spriteName = _spriteName;
				component.alpha = ((!_true) ? 0f : 1f);
			}
			if (!goArrowUp.activeSelf)
			{
				goArrowUp.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Each true flag recreates the arrow tween, so several flags still end with a single ping-pong
	/// tween.
	/// </summary>
	public void StartTweeing()
	{
		if (isExpUp)
		{
			TweeningToogle(true);
		}
		if (isSkillUp)
		{
			TweeningToogle(true);
		}
		if (isMergeUp)
		{
			TweeningToogle(true);
		}
	}

	public void StopTweening()
	{
		if (isExpUp)
		{
			TweeningToogle(false);
		}
		if (isSkillUp)
		{
			TweeningToogle(false);
		}
		if (isMergeUp)
		{
			TweeningToogle(false);
		}
	}

	/// <summary>
	/// Snaps the arrow back to its start position and removes any TweenPosition. When starting, it
	/// adds a fresh 0.5 s ease-in-out ping-pong tween between the start and end positions.
	/// </summary>
	private void TweeningToogle(bool _true)
	{
		GameObject gameObject = goArrowUp;
		if (gameObject == null)
		{
			return;
		}
		TweenPosition tweenPosition = null;
		gameObject.transform.localPosition = _iconUpStartPos;
		if (_true)
		{
			tweenPosition = gameObject.GetComponent<TweenPosition>();
			if (tweenPosition != null)
			{
				UnityEngine.Object.Destroy(tweenPosition);
			}
			tweenPosition = gameObject.gameObject.AddComponent<TweenPosition>();
			tweenPosition.duration = 0.5f;
			tweenPosition.style = UITweener.Style.PingPong;
			tweenPosition.method = UITweener.Method.EaseInOut;
			tweenPosition.from = _iconUpStartPos;
			tweenPosition.to = _iconUpEndPos;
			tweenPosition.value = _iconUpStartPos;
		}
		else
		{
			tweenPosition = gameObject.GetComponent<TweenPosition>();
			if (tweenPosition != null)
			{
				UnityEngine.Object.Destroy(tweenPosition);
			}
		}
	}

	public void Test()
	{
	}

	/// <summary>
	/// Restores blinking skill info after re-enable. Removing the handler before adding it keeps it
	/// from being subscribed twice.
	/// </summary>
	public void OnEnable()
	{
		if (_isShowSkillCD)
		{
			AnimationHelper.globalAlphaDelegate -= ChangeSkillInfoText;
			AnimationHelper.globalAlphaDelegate += ChangeSkillInfoText;
			ChangeSkillInfoText();
		}
	}

	/// <summary>
	/// Removes both blink handlers so a disabled button is no longer updated by the shared
	/// animation.
	/// </summary>
	public void OnDisable()
	{
		AnimationHelper.globalAlphaDelegate -= ChangeExpIcon;
		AnimationHelper.globalAlphaDelegate -= ChangeSkillInfoText;
	}
}
