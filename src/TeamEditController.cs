/*
 * Runs the team-edit menu pages: an overview of one stored team with five slots and summed stats,
 * a multi-select page, and a page that fills one chosen slot. The Team2 and Team3 pages work on
 * copies (tempTeamDic, tempCardDic) built from the stored team at currentTeamIndex. Multi-select
 * edits are written back only by ConfirmChange, after leader, cost and limitation checks. The
 * single-slot page writes straight into YPData.userData.currentTeam. Card buttons come from an
 * object pool and are returned by ReturnCardButton. SyncTeamToServer uploads the serialized team
 * list when leaving the team pages, but only if it differs from the last saved copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class TeamEditController : MenuSceneSingleton<TeamEditController>
{
	public GameObject goTargetMonsterInfo;
	public UISprite lockTeamMask;
	public UILabel lockTeamLabel;
	public UISprite[] teamFrameArr;
	public MonsterTeamInfo[] monsterInfoArr;
	public UISprite teamHolder1;
	public UISprite teamHolder2;
	public UIGrid grid;
	public UIGrid grid2;
	public UISprite[] sptStatOutlines;
	public UILabel lblUid;
	public Transform editTeamHolder;
	public UILabel leaderSkillDesLabel;
	public UILabel leaderESkillLabel;
	public MHLabel lifeLabel;
	public MHLabel recLabel;
	public MHLabel waterLabel;
	public MHLabel fireLabel;
	public MHLabel windLabel;
	public MHLabel thunderLabel;
	public MHLabel neutralLabel;
	public MHLabel teamSizeLabel;
	public MHLabel teamSizeLabel2;
	public MHLabel rankLabel;
	public int selectedFloorId;
	public int selectedFriendId;
	public SimpleButton shareBtn;
	public SimpleButton changeDisplayBtn;
	public SimpleButton skillDialogBtn;
	public List<SimpleButton> threeButtonList;
	public List<CardButton> editTeamCardList;
	public int tempTeamSize;
	/// <summary>
	/// Working copy of the team being edited, keyed by slot index 0–4 with card ids as values;
	/// CreateTempDic rebuilds it from teamList on each page load.
	/// </summary>
	public Dictionary<int, int> tempTeamDic = new Dictionary<int, int>();
	/// <summary>
	/// Slot-to-Card companion of tempTeamDic, filled only by CreateTempDic; the limitation filters
	/// on the Team2 and Team3 pages compare candidate cards against it.
	/// </summary>
	public Dictionary<int, Card> tempCardDic = new Dictionary<int, Card>();
	public UILabel teamSizeTopBarLabel;
	public SimpleButton confirmChangeBtn;
	public TeamChangeBar changeBar;
	public List<GameObject> cardButtonHolderList;
	public List<CardButton> cardButtonList;
	public List<MHUIElement> page1PartList;
	public List<UILabel> infoLabelList;
	/// <summary>
	/// Set by SetEditPageContent(Dictionary) when the shown team index is beyond the unlocked
	/// count; while true, SelectMembers does nothing and sharing is disabled.
	/// </summary>
	private bool _isLockedTeam;
	/// <summary>
	/// Cycles 0, 1, 2 through ShiftInfo to pick which info the card buttons show.
	/// </summary>
	public int currentInfoIndex;
	/// <summary>
	/// Records, on each LoadChangeMember, whether the slot being filled already held a card.
	/// </summary>
	public bool isContainsKey;
	/// <summary>
	/// Slot chosen on the overview page for the single-slot page; 0 is the leader slot.
	/// </summary>
	public int selectedMemberIndex;
	private int _currentTeamSize;
	/// <summary>
	/// Each flag enables one rule used by both CheckLimited overloads; limitNoStorm matches the
	/// Thunder attribute.
	/// </summary>
	[Header("Limitation")]
	public bool limitDuplicate;
	public bool limitNoWater;
	public bool limitNoFire;
	public bool limitNoWind;
	public bool limitNoStorm;
	public bool limitNoNihility;

	public TeamEditController()
	{
	}

	/// <summary>
	/// Sums card costs of currentTeam, skipping ids missing from cardDic. Enumeration stops at the
	/// first entry whose key is 5, so entries enumerated after it are not counted. Each read also
	/// overwrites the backing field.
	/// </summary>
	private int currentTeamSize
	{
		get
		{
			_currentTeamSize = 0;
			foreach (KeyValuePair<int, int> pair in YPData.userData.currentTeam)
			{
				if (pair.Key == 5)
				{
					break;
				}
				if (YPData.userData.cardDic.ContainsKey(pair.Value))
				{
					Card card = YPData.userData.cardDic[pair.Value];
					_currentTeamSize += card.teamSize;
				}
			}
			return _currentTeamSize;
		}
	}

	private void Awake()
	{
		// Only the first instance registers as the singleton; later ones leave it unchanged.
		if (MenuSceneSingleton<TeamEditController>._instance == null)
		{
			MenuSceneSingleton<TeamEditController>._instance = this;
		}
	}

	private void Start()
	{
		shareBtn.Init(GameTools.CreateCallback(new Action(ShareTeam)), LM.Text("LABEL_SHARE", TranslationTable.MCSV), EventTriggerType.PointerClick);
		changeDisplayBtn.Init(GameTools.CreateCallback(new Action(MenuSceneSingleton<TeamEditController>.GetInstance().ResetTeam)), LM.Text("LABEL_RESET", TranslationTable.MCSV), EventTriggerType.PointerClick);
		// Shows leader skills only when slot 0 is filled; otherwise the click does nothing.
		skillDialogBtn.Init(GameTools.CreateCallback(delegate
		{
			if (YPData.userData.currentTeam.ContainsKey(0))
			{
				Card maincard = YPData.userData.cardDic[YPData.userData.currentTeam[0]];
				MenuSceneSingleton<SkillDialogController>.GetInstance().ShowSkill(maincard);
			}
		}), EventTriggerType.PointerClick);
		teamHolder1.width = MenuSceneSingleton<MenuController>.GetInstance().container.width - 22;
		teamHolder2.width = MenuSceneSingleton<MenuController>.GetInstance().container.width - 20;
		// Extra container width beyond 640, in steps of 128. For example, a width of 768 gives 1,
		// so grid cells grow by 24, grid2 cells by 16 and each stat outline by 15.
		float num = (MenuSceneSingleton<MenuController>.GetInstance().container.width - 640) / 128f;
		float num2 = num * 24f;
		grid.cellWidth += num2;
		float num3 = num * 16f;
		grid2.cellWidth += num3;
		float num4 = num * 15f;
		for (int i = 0; i < sptStatOutlines.Length; i++)
		{
			if (sptStatOutlines[i] != null)
			{
				sptStatOutlines[i].width += (int)num4;
			}
		}
		// Container height short of 1136, in steps of 112. For example, a height of 1024 gives 1,
		// which raises the edit holder by 10.
		float num5 = (float)(1136 - MenuSceneSingleton<MenuController>.GetInstance().container.height) / 112f;
		float num6 = num5 * 10f;
		Vector3 localPosition = editTeamHolder.localPosition;
		localPosition.y += num6;
		editTeamHolder.localPosition = localPosition;
		lockTeamMask.width = teamHolder1.width;
		// The UID label is shown only when height/width lies between 1.775 and about 1.7778; a
		// 640x1136 screen (ratio 1.775) shows it.
		float maxRatio = 1.7777778f;
		float minRatio = 1.775f;
		float num7 = (float)Screen.height / (float)Screen.width;
		bool flag = num7 >= minRatio && num7 <= maxRatio;
		lblUid.gameObject.SetActive(flag);
		lblUid.text = "UID: " + YPData.userData.uid;
	}

	public void ShiftInfo()
	{
		// Wraps after 2, so the cycle is Element, TeamCost, Race, then back to Element.
		currentInfoIndex++;
		if (currentInfoIndex == 3)
		{
			currentInfoIndex = 0;
		}
		SortType type = SortType.Element;
		switch (currentInfoIndex)
		{
		case 0:
			type = SortType.Element;
			break;
		case 1:
			type = SortType.TeamCost;
			break;
		case 2:
			type = SortType.Race;
			break;
		}
		for (int i = 0; i < cardButtonList.Count; i++)
		{
			cardButtonList[i].SetLvText(type);
		}
	}

	public void Page1MoveOut()
	{
		StartCoroutine(Page1Move(InOrOut.Out));
	}

	public IEnumerator Page1Move(InOrOut inOrOut)
	{
		// Horizontal slide distance used both to start the move-in and as the move-out target.
		float x = 50f;
		// The shared parent is activated first, so the parts are visible whichever direction runs.
		page1PartList[0].gameObject.transform.parent.gameObject.SetActive(true);
		if (inOrOut == InOrOut.In)
		{
			// For a move-in, each part is pushed left and made transparent before tweening;
			// without this it would pop in at its final spot.
			for (int i = 0; i < page1PartList.Count; i++)
			{
				Vector3 pos = page1PartList[i].transform.localPosition;
				page1PartList[i].transform.localPosition = new Vector3(pos.x - x, pos.y, pos.z);
				page1PartList[i].gameObject.SetActive(true);
				page1PartList[i].canvasGroup.alpha = 0f;
			}
		}
		// Parts animate one after another, separated by a short wait, giving a staggered slide.
		for (int i = 0; i < page1PartList.Count; i++)
		{
			Vector3 posOrigin = page1PartList[i].transform.localPosition;
			// The tween target always has x = 0, whatever the part's current x. A move-in snaps to
			// -50 and slides to 0; a move-out slides to -50.
			Vector3 vector = new Vector3(0f, posOrigin.y, posOrigin.z);
			Hashtable hashTable = null;
			Vector3 pos;
			if (inOrOut == InOrOut.In)
			{
				page1PartList[i].transform.localPosition = new Vector3(vector.x - x, vector.y, vector.z);
				float time = AnimationTime.MenuTransitionMoveIn;
				float time2 = AnimationTime.MenuTransitionFadeIn;
				hashTable = MHTween.TableSet5(vector, time, true, GoEaseType.Linear, null);
				page1PartList[i].FadeIn(time2, false, 0f, null);
			}
			else
			{
				pos = new Vector3(vector.x - x, vector.y, vector.z);
				float time = AnimationTime.MenuTransitionMoveOut;
				float time2 = AnimationTime.MenuTransitionFadeOut;
				hashTable = MHTween.TableSet5(pos, time, true, GoEaseType.Linear, null);
				page1PartList[i].FadeOut(time2, false, 0f, null);
			}
			MHTween.Do(page1PartList[i].gameObject, TweenAction.MoveTo, hashTable, null, null);
			yield return CoroutineReturnHelper.shortWait0010;
		}
		// An extra wait before finishing, so a caller yielding on this coroutine resumes after the
		// last part has started.
		yield return CoroutineReturnHelper.shortWait0040;
		yield break;
	}

	public void LoadTeamEdit()
	{
		// Card buttons are taken from the pool once per holder and reused until ReturnCardButton
		// empties the list.
		if (cardButtonList.Count == 0)
		{
			for (int i = 0; i < cardButtonHolderList.Count; i++)
			{
				GameObject @object = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(ObjectPoolHelper.PoolType.UIComponent, cardButtonHolderList[i], true);
				CardButton component = @object.GetComponent<CardButton>();
				cardButtonList.Add(component);
			}
		}
		// Clamps a stale index to 0, for example after teams were removed by RemoveEmptyTeam.
		if (YPData.userData.teamList.Count == 0)
		{
			YPData.userData.currentTeamIndex = 0;
		}
		else if (YPData.userData.currentTeamIndex >= YPData.userData.teamList.Count)
		{
			YPData.userData.currentTeamIndex = 0;
		}
		// Appends one empty team as a slot for a new team, either when none exist or when the last
		// one is filled and fewer than 10 exist. This keeps at most one trailing empty team.
		if (YPData.userData.teamList.Count == 0 || (YPData.userData.teamList[YPData.userData.teamList.Count - 1].Count != 0 && YPData.userData.teamList.Count < 10))
		{
			YPData.userData.teamList.Add(new Dictionary<int, int>());
		}
		SetEditPageContent(YPData.userData.currentTeamIndex);
		confirmChangeBtn.Init(GameTools.CreateCallback(new Action(ConfirmChange)), LM.Text("LABEL_OK", TranslationTable.MCSV), EventTriggerType.PointerClick);
		// The change bar calls SetEditPageContent(int) when a team is picked; 0 is the callback
		// data's initial argument.
		SimpleCallback callback = new SimpleCallback(new CallbackData<int>(SetEditPageContent, 0));
		changeBar.Init(callback);
		// Persists the selected index so the same team is shown next time.
		MH.MPlayerPrefs.SavePref("userData.currentTeamIndex", YPData.userData.currentTeamIndex);
	}

	public void SelectMembers()
	{
		if (_isLockedTeam)
		{
			return;
		}
		int maximumTeamNumber = YPData.userData.maximumTeamNumber;
		// Teams at or beyond the unlocked count cannot be edited.
		if (YPData.userData.currentTeamIndex >= maximumTeamNumber)
		{
			return;
		}
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuContent.Team2);
	}

	public void SyncTeamToServer()
	{
		// Syncs only when the next page is not one of the Team pages, or is Quest5. Moves between
		// Team1, Team2 and Team3 skip the upload.
		if ((MenuSceneSingleton<MenuController>.GetInstance().nextMCO.content != MenuContent.Team1 && MenuSceneSingleton<MenuController>.GetInstance().nextMCO.content != MenuContent.Team2 && MenuSceneSingleton<MenuController>.GetInstance().nextMCO.content != MenuContent.Team3) || MenuSceneSingleton<MenuController>.GetInstance().nextMCO.content == MenuContent.Quest5)
		{
			Debug.Log("SyncTeamToServer1");
			string text = YPData.userData.TeamListStr();
			// Compares with the last string the server accepted, so an unchanged team list makes
			// no request.
			if (text != YPData.userData.teamListOnServer)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("teamList", text);
				// Sent in SLIENT mode. The server copy is recorded and the view moves on only
				// inside the response callback, so MoveInViewPart2 waits for the reply in this
				// branch.
				API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserTeamSave, dictionary, API.Mode.SLIENT, delegate(ReturnJSONData.UserSyncData rtnData)
				{
					Debug.Log("SyncTeamToServer2");
					APIReturnProcessHelper.UserExtendData(rtnData.user);
					YPData.userData.teamListOnServer = text;
					MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
				}, null, true, true, true);
			}
			else
			{
				MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
			}
		}
		else
		{
			MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart2();
		}
	}

	public void LoadTeamEdit2()
	{
		confirmChangeBtn.Init(GameTools.CreateCallback(new Action(ConfirmChange)), LM.Text("LABEL_OK", TranslationTable.MCSV), EventTriggerType.PointerClick);
		// The temp copies must exist before the bottom bar and card filter read them.
		CreateTempDic();
		SetBottomBarContent();
		List<CardButtonData> list = new List<CardButtonData>();
		using (Dictionary<int, Card>.Enumerator enumerator = YPData.userData.cardDic.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, Card> kvp = enumerator.Current;
				CardButtonData cardButtonData = new CardButtonData(kvp.Value, false);
				bool isContainsTeam = tempTeamDic.ContainsValue(kvp.Value.cardId);
				cardButtonData.isContainsTeam = isContainsTeam;
				// Cards already in the team always stay listed. Other cards are hidden when they
				// would break an active limitation against the current members.
				if (isContainsTeam || !CheckLimited(kvp.Value, tempCardDic))
				{
					list.Add(cardButtonData);
				}
			}
		}
		tempTeamSize = GetTempDicTeamSize();
		CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, null, null, list, null, null);
		CardGridController.GetInstance().gridView.Refresh(false);
	}

	public void CreateTempDic()
	{
		// A copy, so edits on the Team2 page leave teamList untouched until ConfirmChange stores
		// it.
		tempTeamDic = new Dictionary<int, int>(YPData.userData.teamList[YPData.userData.currentTeamIndex]);
		tempCardDic = new Dictionary<int, Card>();
		foreach (KeyValuePair<int, int> pair in tempTeamDic)
		{
			// Every slot's card id must be a key of cardDic, since the dictionary indexer throws
			// for a missing key.
			tempCardDic[pair.Key] = YPData.userData.cardDic[pair.Value];
		}
	}

	public int GetTempDicTeamSize()
	{
		int num = 0;
		using (Dictionary<int, int>.Enumerator enumerator = tempTeamDic.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, int> kvp = enumerator.Current;
				// A value of 0 is treated as an empty slot and adds no cost.
				if (kvp.Value != 0)
				{
					Card card = YPData.userData.cardDic[kvp.Value];
					num += card.teamSize;
				}
			}
		}
		return num;
	}

	public void ResetTeam()
	{
		// An empty team has nothing to reset, so no dialog is shown.
		if (YPData.userData.currentTeam.Count == 0)
		{
			return;
		}
		DialogManager.GetInstance().ShowMessageDialog(LM.Text("LABEL_RESETTEAM", TranslationTable.MCSV), LM.Text("LABEL_RESETTEAM_CONFIRM", TranslationTable.MCSV), GameTools.CreateCallback(delegate
		{
			// Clears the dictionary in place rather than replacing it, then redraws the page and
			// re-arms the change bar with the emptied team.
			Dictionary<int, int> dictionary = YPData.userData.currentTeam;
			dictionary.Clear();
			SetEditPageContent(dictionary);
			SimpleCallback callback = new SimpleCallback(new CallbackData<int>(SetEditPageContent, 0));
			changeBar.Init(callback);
			Live2DManager.GetInstance().PlayL2DExpression("confused", L2DExpressionColor.Orange);
		}), GameTools.CreateCallback(delegate
		{
		}), DialogButtonType.TwoButtons);
	}

	public void SelectedCard(Card card)
	{
		Debug.Log("SelectedCard");
		// Toggles the card: if it is already a member, it is removed from its slot and that
		// bottom-bar button is cleared.
		if (tempTeamDic.ContainsValue(card.cardId))
		{
			int num = tempTeamDic.FirstOrDefaultKey(delegate(int index, int id)
			{
				return id == card.cardId;
			});
			tempTeamDic.Remove(num);
			editTeamCardList[num].ClearData();
		}
		else
		{
			// Adding a card is refused silently when it would push the total cost over
			// maxTeamSize.
			if (GetTempDicTeamSize() + card.teamSize > YPData.userData.maxTeamSize)
			{
				return;
			}
			// Fills the lowest free slot; for example, with slots 0, 1 and 3 taken the card goes
			// to 2. When all five slots are taken the card is not added.
			for (int i = 0; i < 5; i++)
			{
				if (!tempTeamDic.ContainsKey(i))
				{
					tempTeamDic.Add(i, card.cardId);
					break;
				}
			}
		}
		tempTeamSize = GetTempDicTeamSize();
		// Re-marks every grid entry against the updated team so the highlights match before the
		// refresh.
		for (int j = 0; j < CardGridController.GetInstance().gridView.cardDataList.Count; j++)
		{
			if (tempTeamDic.ContainsValue(CardGridController.GetInstance().gridView.cardDataList[j].card.cardId))
			{
				CardGridController.GetInstance().gridView.cardDataList[j].isContainsTeam = true;
			}
			else
			{
				CardGridController.GetInstance().gridView.cardDataList[j].isContainsTeam = false;
			}
		}
		SetBottomBarContent();
		CardGridController.GetInstance().gridView.Refresh(false);
	}

	public void SetBottomBarContent()
	{
		teamSizeTopBarLabel.text = GetTempDicTeamSize() + " / " + YPData.userData.maxTeamSize;
		for (int i = 0; i < 5; i++)
		{
			if (tempTeamDic.ContainsKey(i))
			{
				Card card = YPData.userData.cardDic[tempTeamDic[i]];
				// Tapping a filled slot scrolls the card grid to that card.
				SimpleCallback onClickCancelCallback = new SimpleCallback(new CallbackDataObj(CardGridController.GetInstance().scrollViewSetter.MoveToItem, card));
				CardButtonData buttonData = new CardButtonData(card, false);
				editTeamCardList[i].Init(buttonData, onClickCancelCallback, true, true, false);
			}
			else
			{
				CardButtonData buttonData2 = new CardButtonData();
				buttonData2.type = CardButtonType.Empty;
				editTeamCardList[i].Init(buttonData2, null, false, true, false);
			}
		}
	}

	public void SetEditPageContent(int index)
	{
		// Switching to another team is blocked while the current team has members but no leader in
		// slot 0. The bar is snapped back and its input disabled until the dialog's OK re-enables
		// it.
		if (YPData.userData.currentTeamIndex != index && YPData.userData.currentTeam.Count > 0 && !YPData.userData.currentTeam.ContainsKey(0))
		{
			changeBar.SetSelection(YPData.userData.currentTeamIndex);
			changeBar.DisableInput(true);
			DialogSetLeader();
		}
		else
		{
			YPData.userData.currentTeamIndex = index;
			SetEditPageContent(YPData.userData.currentTeam);
		}
	}

	public void ReturnCardButton()
	{
		int count = cardButtonList.Count;
		for (int i = 0; i < count; i++)
		{
			MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(cardButtonList[i].gameObject, ObjectPoolHelper.PoolType.UIComponent, true);
		}
		// Clearing the list makes the next LoadTeamEdit fetch fresh buttons from the pool.
		cardButtonList.Clear();
	}

	public void RemoveEmptyTeam()
	{
		// Skipped while moving to Team2 or Team3, because those pages still edit the current team.
		if (MenuSceneSingleton<MenuController>.GetInstance().nextMCO.content == MenuContent.Team2 || MenuSceneSingleton<MenuController>.GetInstance().nextMCO.content == MenuContent.Team3)
		{
			return;
		}
		// Walks backwards so RemoveAt does not shift entries not yet visited. For example, with
		// teams [A, empty, B] and index 2, removing entry 1 moves the index to 1, still pointing
		// at B.
		for (int i = YPData.userData.teamList.Count - 1; i >= 0; i--)
		{
			if (YPData.userData.teamList[i].Count == 0)
			{
				YPData.userData.teamList.RemoveAt(i);
				if (i <= YPData.userData.currentTeamIndex)
				{
					YPData.userData.currentTeamIndex--;
				}
			}
		}
		// At least one team, possibly empty, always remains after pruning.
		if (YPData.userData.teamList.Count == 0)
		{
			YPData.userData.teamList.Add(new Dictionary<int, int>());
		}
		// Removing an empty team at index 0 that was itself current leaves -1, which is clamped
		// here.
		if (YPData.userData.currentTeamIndex < 0)
		{
			YPData.userData.currentTeamIndex = 0;
		}
	}

	public void TeamEdit1ReturnObject()
	{
		// Pooled objects are kept while returning to the overview page and released for any other
		// destination.
		if (MenuSceneSingleton<MenuController>.GetInstance().nextMCO.content != MenuContent.Team1)
		{
			ReturnCardButton();
			changeBar.ReturnIcon();
		}
	}

	public void SetEditPageContent(Dictionary<int, int> teamDic)
	{
		int maximumTeamNumber = YPData.userData.maximumTeamNumber;
		bool flag = false;
		// A maximum of 10 never locks. Otherwise an index past the unlocked count locks the page.
		if (YPData.userData.currentTeamIndex + 1 > maximumTeamNumber && maximumTeamNumber != 10)
		{
			flag = true;
			// For example, a maximumTeamNumber of 6 gives (6 + 1 - 5) * 40 = 80, which is inserted
			// into the unlock message.
			int num = (YPData.userData.maximumTeamNumber + 1 - 5) * 40;
			lockTeamMask.gameObject.SetActive(true);
			lockTeamLabel.text = string.Format(LM.Text("ERROR_EDITTEAM_OPEN", TranslationTable.MCSV), num);
			lockTeamLabel.gameObject.SetActive(true);
			// A locked team shows five empty buttons with no click callback.
			for (int i = 0; i < 5; i++)
			{
				CardButtonData buttonData = new CardButtonData();
				buttonData.type = CardButtonType.Empty;
				cardButtonList[i].Init(buttonData, null, false, true, true);
			}
			_isLockedTeam = true;
		}
		else
		{
			lockTeamMask.gameObject.SetActive(false);
			lockTeamLabel.gameObject.SetActive(false);
			_isLockedTeam = false;
		}
		if (!flag)
		{
			for (int j = 0; j < 5; j++)
			{
				SimpleCallback onClickCallback = new SimpleCallback(new CallbackData<int>(SelectMemberInPage1, j));
				// A slot counts as filled only when its card id is still in cardDic; otherwise it
				// is drawn empty.
				if (teamDic.ContainsKey(j) && YPData.userData.cardDic.ContainsKey(teamDic[j]))
				{
					Card card = YPData.userData.cardDic[teamDic[j]];
					CardButtonData buttonData2 = new CardButtonData(card, false);
					cardButtonList[j].Init(buttonData2, onClickCallback, true, true, true);
					if (j == 0)
					{
						// Slot 0 is the leader, so only its skill texts fill the leader labels,
						// trimmed to two lines.
						ExtendUILabel.TrimLine(leaderSkillDesLabel, card.leaderSkill.description, 2, "...");
						ExtendUILabel.TrimLine(leaderESkillLabel, card.eliminateSkill.description, 2, "...");
					}
					cardButtonList[j].ChangeStatusText(CardButton.CardStatus.CD);
					monsterInfoArr[j].Init(card);
				}
				else
				{
					CardButtonData buttonData3 = new CardButtonData();
					buttonData3.type = CardButtonType.Empty;
					cardButtonList[j].Init(buttonData3, onClickCallback, false, true, true);
					if (j == 0)
					{
						leaderSkillDesLabel.text = string.Empty;
						leaderESkillLabel.text = string.Empty;
					}
					monsterInfoArr[j].InitEmpty();
				}
			}
		}
		// The totals below are computed from teamDic even when the page is locked. Enumeration
		// stops at key 5, as in currentTeamSize.
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		foreach (KeyValuePair<int, int> pair in teamDic)
		{
			if (pair.Key == 5)
			{
				break;
			}
			if (YPData.userData.cardDic.ContainsKey(pair.Value))
			{
				Card card2 = YPData.userData.cardDic[pair.Value];
				num2 += card2.hp;
				num8 += card2.recover;
				// Attack is summed per attribute; attributes without a case add to no total.
				switch (card2.monster.attribute)
				{
				case AttributeType.Thunder:
					num6 += card2.attack;
					break;
				case AttributeType.Wind:
					num5 += card2.attack;
					break;
				case AttributeType.Water:
					num3 += card2.attack;
					break;
				case AttributeType.Fire:
					num4 += card2.attack;
					break;
				case AttributeType.Nihility:
					num7 += card2.attack;
					break;
				}
				num9 += card2.teamSize;
			}
		}
		lifeLabel.text = PublicString.ToCommaString(num2);
		recLabel.text = PublicString.ToCommaString(num8);
		waterLabel.text = PublicString.ToCommaString(num3);
		fireLabel.text = PublicString.ToCommaString(num4);
		windLabel.text = PublicString.ToCommaString(num5);
		thunderLabel.text = PublicString.ToCommaString(num6);
		neutralLabel.text = PublicString.ToCommaString(num7);
		teamSizeLabel.text = num9.ToString() + " / " + YPData.userData.maxTeamSize.ToString();
		teamSizeLabel2.text = num9.ToString() + " / " + YPData.userData.maxTeamSize.ToString();
		// isTween is set on each label whose total is zero, and on the team-size labels only when
		// the cost exceeds the maximum.
		if (num2 == 0)
		{
			lifeLabel.isTween = true;
		}
		else
		{
			lifeLabel.isTween = false;
		}
		if (num3 == 0)
		{
			waterLabel.isTween = true;
		}
		else
		{
			waterLabel.isTween = false;
		}
		if (num4 == 0)
		{
			fireLabel.isTween = true;
		}
		else
		{
			fireLabel.isTween = false;
		}
		if (num5 == 0)
		{
			windLabel.isTween = true;
		}
		else
		{
			windLabel.isTween = false;
		}
		if (num6 == 0)
		{
			thunderLabel.isTween = true;
		}
		else
		{
			thunderLabel.isTween = false;
		}
		if (num7 == 0)
		{
			neutralLabel.isTween = true;
		}
		else
		{
			neutralLabel.isTween = false;
		}
		if (num8 == 0)
		{
			recLabel.isTween = true;
		}
		else
		{
			recLabel.isTween = false;
		}
		if (num9 > YPData.userData.maxTeamSize)
		{
			teamSizeLabel.isTween = true;
			teamSizeLabel2.isTween = true;
		}
		else
		{
			teamSizeLabel.isTween = false;
			teamSizeLabel2.isTween = false;
		}
		Rank rank = TeamRanking.CalculateTeam(teamDic);
		rankLabel.text = "Rank: " + rank;
		// The share button is updated last, after _isLockedTeam has been set above.
		DimShareButton(AbleShareTeam());
	}

	public void SelectMemberInPage1(int index)
	{
		selectedMemberIndex = index;
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuContent.Team3);
	}

	public void LoadChangeMember()
	{
		CreateTempDic();
		confirmChangeBtn.Init(GameTools.CreateCallback(new Action(ConfirmChange)), LM.Text("LABEL_OK", TranslationTable.MCSV), EventTriggerType.PointerClick);
		List<CardButtonData> list = new List<CardButtonData>();
		// A Remove entry heads the list for every slot except the leader's, so slot 0 cannot be
		// emptied from this page.
		if (selectedMemberIndex != 0)
		{
			CardButtonData item = new CardButtonData(CardButtonType.Remove);
			list.Add(item);
		}
		using (Dictionary<int, Card>.Enumerator enumerator = YPData.userData.cardDic.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, Card> kvp = enumerator.Current;
				CardButtonData cardButtonData = new CardButtonData(kvp.Value, false);
				bool flag = tempTeamDic.ContainsValue(kvp.Value.cardId);
				if (flag)
				{
					cardButtonData.isUsing = true;
					cardButtonData.isContainsTeam = true;
				}
				else
				{
					cardButtonData.isUsing = false;
				}
				// Same filter as LoadTeamEdit2: team members always appear, and other cards appear
				// only if they break no active limitation.
				if (flag || !CheckLimited(kvp.Value, tempCardDic))
				{
					list.Add(cardButtonData);
				}
			}
		}
		teamSizeTopBarLabel.text = GetTempDicTeamSize() + " / " + YPData.userData.maxTeamSize;
		tempTeamSize = GetTempDicTeamSize();
		if (tempTeamDic.ContainsKey(selectedMemberIndex))
		{
			isContainsKey = true;
		}
		else
		{
			isContainsKey = false;
		}
		CardGridController.GetInstance().gridView.Init(MenuButtonType.Card, null, null, list, null, null);
		CardGridController.GetInstance().gridView.Refresh(false);
	}

	public bool CheckLimited()
	{
		bool flag = false;
		flag |= limitDuplicate;
		flag |= limitNoFire;
		flag |= limitNoNihility;
		flag |= limitNoStorm;
		flag |= limitNoWater;
		flag |= limitNoWind;
		// When no limitation flag is set, the loop is skipped and false is returned.
		if (flag)
		{
			foreach (KeyValuePair<int, int> current in tempTeamDic)
			{
				// Each member is checked against a map of the other members only. The first
				// violation found returns true.
				Dictionary<int, Card> dictionary = new Dictionary<int, Card>();
				foreach (KeyValuePair<int, int> current2 in tempTeamDic)
				{
					if (current2.Key != current.Key)
					{
						dictionary[current2.Key] = YPData.userData.cardDic[current2.Value];
					}
				}
				Card card = YPData.userData.cardDic[current.Value];
				if (CheckLimited(card, dictionary))
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool CheckLimited(Card c, Dictionary<int, Card> dic)
	{
		// The duplicate rule trips when a different card (another cardId) in dic has the same
		// monsterId as c.
		if (limitDuplicate && dic != null && dic.Count > 0)
		{
			using (Dictionary<int, Card>.Enumerator enumerator = dic.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, Card> current = enumerator.Current;
					if (c.cardId != current.Value.cardId && c.monsterId == current.Value.monsterId)
					{
						return true;
					}
				}
			}
		}
		// The attribute bans: for example, with limitNoStorm set, any Thunder card is limited.
		return (limitNoWater && c.monster.attribute == AttributeType.Water) || (limitNoFire && c.monster.attribute == AttributeType.Fire) || (limitNoWind && c.monster.attribute == AttributeType.Wind) || (limitNoStorm && c.monster.attribute == AttributeType.Thunder) || (limitNoNihility && c.monster.attribute == AttributeType.Nihility);
	}

	public void SelectCardInPage3(int cardId)
	{
		// Replacing a filled slot. A card already anywhere in the team just opens its card view.
		if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.ContainsKey(selectedMemberIndex))
		{
			if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.ContainsValue(cardId))
			{
				MenuSceneSingleton<CardView>.GetInstance().Init(YPData.userData.cardDic[cardId], false, default(Vector3), null, false, null);
				return;
			}
			int id = tempTeamDic[selectedMemberIndex];
			int num = 0;
			if (id != 0)
			{
				num = YPData.userData.cardDic[id].monster.teamSize;
			}
			// The replacement cost swaps the old card's monster.teamSize for the new one's. For
			// example, a total of 40 with old 10, new 15 and max 45 gives 45, which is allowed.
			if (MenuSceneSingleton<TeamEditController>.GetInstance().GetTempDicTeamSize() - num + YPData.userData.cardDic[cardId].monster.teamSize > YPData.userData.maxTeamSize)
			{
				MenuSceneSingleton<CardView>.GetInstance().Init(YPData.userData.cardDic[cardId], false, default(Vector3), null, false, null);
				return;
			}
		}
		else
		{
			// Filling an empty slot: an over-cost pick returns silently, before the membership
			// check.
			if (MenuSceneSingleton<TeamEditController>.GetInstance().GetTempDicTeamSize() + YPData.userData.cardDic[cardId].monster.teamSize > YPData.userData.maxTeamSize)
			{
				return;
			}
			if (MenuSceneSingleton<TeamEditController>.GetInstance().tempTeamDic.ContainsValue(cardId))
			{
				MenuSceneSingleton<CardView>.GetInstance().Init(YPData.userData.cardDic[cardId], false, default(Vector3), null, false, null);
				return;
			}
		}
		// Writes straight into currentTeam rather than tempTeamDic, then goes back to the previous
		// page.
		if (YPData.userData.currentTeam.ContainsKey(selectedMemberIndex))
		{
			YPData.userData.currentTeam[selectedMemberIndex] = cardId;
		}
		else
		{
			YPData.userData.currentTeam.Add(selectedMemberIndex, cardId);
		}
		MenuSceneSingleton<MenuController>.GetInstance().BackAction(true);
	}

	public void SetCardIsNone()
	{
		if (YPData.userData.currentTeam.ContainsKey(selectedMemberIndex))
		{
			YPData.userData.currentTeam.Remove(selectedMemberIndex);
		}
		MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
	}

	public void ConfirmChange()
	{
		// Coming from Quest5, the team must have a leader even if empty; elsewhere an empty team
		// is accepted, but a non-empty one still needs slot 0.
		if (MenuSceneSingleton<MenuController>.GetInstance().lastMCO.content == MenuContent.Quest5)
		{
			if (!tempTeamDic.ContainsKey(0))
			{
				DialogSetLeader();
				return;
			}
		}
		else if (tempTeamDic.Count > 0 && !tempTeamDic.ContainsKey(0))
		{
			DialogSetLeader();
			return;
		}
		if (GetTempDicTeamSize() > YPData.userData.maxTeamSize)
		{
			DialogManager.GetInstance().ShowMessageDialog(LM.Text("LABEL_EDITTEAM", TranslationTable.MCSV), LM.Text("ERROR_NOCOST", TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
		}
		else if (CheckLimited())
		{
			// A limitation violation shows the same ERROR_NOCOST message as an over-cost team.
			DialogManager.GetInstance().ShowMessageDialog(LM.Text("LABEL_EDITTEAM", TranslationTable.MCSV), LM.Text("ERROR_NOCOST", TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
		}
		else
		{
			// Stores the tempTeamDic instance itself; the next CreateTempDic replaces the field
			// with a fresh copy.
			YPData.userData.teamList[YPData.userData.currentTeamIndex] = tempTeamDic;
			MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
		}
	}

	public void DialogSetLeader()
	{
		DialogManager.GetInstance().ShowMessageDialog(LM.Text("LABEL_EDITTEAM", TranslationTable.MCSV), LM.Text("DIALOG_SET_LEADER", TranslationTable.MCSV), GameTools.CreateCallback(delegate
		{
			// Pressing OK re-enables the change bar that SetEditPageContent(int) disabled.
			changeBar.DisableInput(false);
		}), null, DialogButtonType.OneButton);
	}

	public bool AbleShareTeam()
	{
		if (!_isLockedTeam)
		{
			if (currentTeamSize <= YPData.userData.maxTeamSize)
			{
				Dictionary<int, int> currentTeam = YPData.userData.currentTeam;
				// Sharing needs an unlocked team within cost and a positive card id in each of
				// slots 0–4. Entries with other keys are ignored, so five entries alone are not
				// enough.
				if (currentTeam.Count >= 5)
				{
					bool[] array = new bool[5];
					using (Dictionary<int, int>.Enumerator enumerator = currentTeam.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							KeyValuePair<int, int> kvp = enumerator.Current;
							int key = kvp.Key;
							int value = kvp.Value;
							bool flag = value > 0 && key >= 0 && key < 5;
							if (flag)
							{
								array[key] = true;
							}
						}
					}
					int num = 0;
					if (array[0])
					{
						num++;
					}
					if (array[1])
					{
						num++;
					}
					if (array[2])
					{
						num++;
					}
					if (array[3])
					{
						num++;
					}
					if (array[4])
					{
						num++;
					}
					return num >= 5;
				}
			}
		}
		return false;
	}

	public void DimShareButton(bool able)
	{
		if (able)
		{
			shareBtn.uiSpriteArr[0].color = Color.white;
			shareBtn.isEnable = true;
		}
		else
		{
			// Greys the first sprite and disables clicks.
			shareBtn.uiSpriteArr[0].color = new Color32(70, 70, 70, byte.MaxValue);
			shareBtn.isEnable = false;
		}
	}

	public void ShareTeam()
	{
		// Checks again at click time, because the team may have changed since the button was last
		// dimmed.
		if (AbleShareTeam())
		{
			ShareManager.GetInstance().ShareTeam(YPData.userData.currentTeam, ShareLocation.FacebookSDK);
		}
	}

	public void TESTGroup()
	{
	}
}
