/*
 * Drives the quest screens. ShowWorldMap builds stage buttons for currentZoneId, ShowFloorList
 * sends currentStageId's floors to the shared VerticalGridController grid, and ChooseHelperAPI
 * fetches helpers that ShowHelperList later shows in that same grid. The ids start from
 * YPData.curFloorData when it exists. EnterBattle needs selectFloorInfo set, and on success it
 * moves to the loading scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMapController : MenuSceneSingleton<WorldMapController>
{
	public MirrorArthur eventArthur;
	public FloorInfoRoot floorInfo;
	public SimpleButton enterBattleBtn;
	public GameObject newFloorBtnPrefab;
	public GameObject stageButtonPrefab;
	public UIGrid stageGrid;
	public GameObject goWorldMap;
	public GameObject goBattlePreview;
	public UILabel staminaLabel;

	public int currentZoneId = 1;
	public int currentStageId;
	public int currentFloorId;
	public FloorData selectFloorInfo;
	public string selectedFriendId = string.Empty;
	public Dictionary<int, ReturnJSONData.LoginData.StageBonusEvent> bonusStageDic = new Dictionary<int, ReturnJSONData.LoginData.StageBonusEvent>();
	public bool passStart;

	private List<HelperButtonData> _helperList = new List<HelperButtonData>();

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void Start()
	{
		if (YPData.curFloorData != null)
		{
			currentZoneId = YPData.curFloorData.zoneId;
			currentStageId = YPData.curFloorData.stageId;
			currentFloorId = YPData.curFloorData.floorId;
		}
		enterBattleBtn.Init(GameTools.CreateCallback(EnterBattle), LM.Text("LABEL_BATTLEPREVIEW_BATTLE", TranslationTable.MCSV), UnityEngine.EventSystems.EventTriggerType.PointerClick);
		goBattlePreview.SetActive(false);
		goWorldMap.SetActive(false);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void LoadSelectedSubZone()
	{
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuContent.Quest3);
	}

	public void UpdateStaminaText()
	{
		if (staminaLabel != null)
		{
			staminaLabel.text = YPData.userData.stamina + " / " + YPData.userData.maxStamina;
		}
	}

	public void ShowWorldMap()
	{
		ZoneData zone = YPData.floors.zoneList.Find(z => z.zoneId == currentZoneId);
		ZoneData firstZone = YPData.floors.zoneList.Find(z => z.zoneId == 1);
		// Special stages of zone 1 stay hidden until every floor of zone 1's first listed stage is
		// clear. A missing zone 1, or one with no stages, counts as not passed. A first stage with
		// no floors counts as passed, because TrueForAll on an empty list is true.
		passStart = firstZone != null && firstZone.levelList.Count > 0 && firstZone.levelList[0].floorList.TrueForAll(f => f.isClear);
		// The bonus map is rebuilt on each call, keyed by stageId; if two bonuses share a stageId,
		// the later one wins.
		bonusStageDic.Clear();
		foreach (ReturnJSONData.LoginData.StageBonusEvent bonus in YPData.GetStageBonusFromZone(currentZoneId))
		{
			bonusStageDic[bonus.stageId] = bonus;
		}
		goWorldMap.SetActive(true);
		NGUITools.DestroyChildren(stageGrid.transform);
		if (zone != null)
		{
			// Sorting a copy leaves zone.levelList in its stored order.
			List<ZoneLevelData> stages = new List<ZoneLevelData>(zone.levelList);
			stages.Sort((x, y) => x.displayOrder.CompareTo(y.displayOrder));
			foreach (ZoneLevelData stage in stages)
			{
				if (!stage.isEnable || !stage.isInTimeRange() || stage.stageType == StageType.HIDDEN || !_IsShownStage(stage))
				{
					continue;
				}
				OptionData data = new OptionData();
				data.zoneLevelData = stage;
				ReturnJSONData.LoginData.StageBonusEvent bonus;
				// bonus stays null when the stage has no entry, and StageButton receives that
				// null.
				bonusStageDic.TryGetValue(stage.zoneLevelId, out bonus);
				NGUITools.AddChild(stageGrid.gameObject, stageButtonPrefab).GetComponent<StageButton>().Init(data, bonus);
			}
		}
		stageGrid.Reposition();
		UpdateStaminaText();
	}

	bool _IsShownStage(ZoneLevelData stage)
	{
		// Outside zone 1, or once passStart is true, every stage passes. Inside zone 1 before
		// that, weekly, biweekly, challenge and one-off stages are dropped.
		return passStart || currentZoneId != 1 || (stage.stageType != StageType.WEEKLY && stage.stageType != StageType.BIWEEKLY
			&& stage.stageType != StageType.CHALLENGE && stage.stageType != StageType.ONE_OFF);
	}

	public void ShowFloorList()
	{
		List<FloorData> floors = new List<FloorData>();
		ZoneLevelData stage;
		if (YPData.floors.zoneLevelDic.TryGetValue(currentStageId, out stage))
		{
			foreach (FloorData floor in stage.floorList)
			{
				if (floor.isEnable && !floor.isLock && floor.isInTimeRange())
				{
					floors.Add(floor);
				}
			}
			// Highest DisplayOrder comes first, the reverse of the stage order in ShowWorldMap. An
			// unknown currentStageId still sends an empty list to the grid.
			floors.Sort((x, y) => y.DisplayOrder.CompareTo(x.DisplayOrder));
		}
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.FloorOption, floors);
		VerticalGridController.GetInstance().gridView.Refresh(false);
		UpdateStaminaText();
	}

	public void HideWorldMap()
	{
		goWorldMap.SetActive(false);
		goBattlePreview.SetActive(false);
		if (floorInfo.isShow)
		{
			floorInfo.Hide();
		}
	}

	public void ChooseHelperAPI()
	{
		// Both outcomes move to the third view, so the screen advances even when the request
		// fails. In that case the previous _helperList is kept.
		APICallHelper.ChooseHelper(delegate(FriendData[] helpers)
		{
			_helperList = new List<HelperButtonData>();
			foreach (FriendData helper in helpers)
			{
				HelperButtonData data = new HelperButtonData();
				data.friendData = helper;
				_helperList.Add(data);
			}
			MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
		}, delegate(ReturnJSONData.BaseData rtnData)
		{
			MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
			return false;
		});
	}

	public void ShowHelperList()
	{
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, _helperList);
		VerticalGridController.GetInstance().gridView.Refresh(true);
	}

	public void ShowBattlePreview()
	{
		goBattlePreview.SetActive(true);
		enterBattleBtn.enabled = true;
	}

	public void EnterBattle()
	{
		// Checks team cost first, then FloorInfoRoot.CanEnter. The button is disabled only once
		// both pass, and re-enabled if the request fails, so repeated taps can't send a second
		// entry while one is pending.
		if (MenuSceneSingleton<MenuController>.GetInstance().CheckOvercost())
		{
			DialogManager.GetInstance().ShowMessageDialog(LM.Text("LABEL_READYBATTLE", TranslationTable.MCSV), LM.Text("ERROR_NOCOST", TranslationTable.MCSV), null, null, DialogButtonType.OneButton);
			return;
		}
		if (!FloorInfoRoot.CanEnter(selectFloorInfo, selectFloorInfo.zoneLevelData))
		{
			return;
		}
		enterBattleBtn.enabled = false;
		DialogManager.GetInstance().ShowLoadingDialog();
		APICallHelper.FloorEnter(selectFloorInfo.floorId, YPData.userData.currentTeamIndex, YPData.curFriendData, delegate(ReturnJSONData.FloorEnterReturnData rtnData)
		{
			YPData.gameState = GameState.Battling;
			GameManager.GetInstance().StartGoToBattleTransition(GameTools.CreateCallback(() => GameManager.LoadScene("LoadingScene")));
		}, delegate(ReturnJSONData.BaseData rtnData)
		{
			enterBattleBtn.enabled = true;
			return false;
		});
	}
}
