/*
 * Shows a floor's detail panel and gates entry into it. Show stores the floor on the world map
 * controller, fills the labels, rebuilds the table of limit and video rows and fades the frame in;
 * Hide fades it out and deactivates it afterward. The enter button runs Enter, which calls the
 * static CanEnter check before it sets enterFloor, hides the panel and switches the menu content.
 */
using System;
using UnityEngine;

public class FloorInfoRoot : MonoBehaviour
{
	public UIWidget frame;
	public UILabel floorNameLabel;
	public UILabel stageNameLabel;
	public UILabel staminaLabel;
	public UILabel waveLabel;
	public UILabel descriptionLabel;
	public UITable table;
	public GameObject limitItemPrefab;
	public GameObject videoItemPrefab;
	public SimpleButton enterButton;
	public SimpleButton closeButton;
	public SimpleButton leaderboardButton;

	public FloorData floorData;
	public bool isShow;
	public bool enterFloor;
	public float delayOnFade;

	public event EventHandler onShow;
	public event EventHandler onHide;

	private ZoneLevelData _zoneLevelData;

	void Start()
	{
		enterButton.Init(GameTools.CreateCallback(Enter), LM.Text("LABEL_READYBATTLE", TranslationTable.MCSV), UnityEngine.EventSystems.EventTriggerType.PointerClick);
		closeButton.Init(GameTools.CreateCallback(Hide), UnityEngine.EventSystems.EventTriggerType.PointerClick);
		// The leaderboard button is optional; its callback reads floorData when clicked, so it
		// uses whatever floor the last Show set.
		if (leaderboardButton != null)
		{
			leaderboardButton.Init(GameTools.CreateCallback(() => FloorLeaderboard.GetInstance().GetLeaderBoard(floorData.floorId)), UnityEngine.EventSystems.EventTriggerType.PointerClick);
		}
		// A panel not flagged as shown starts fully transparent and inactive, which is the state
		// Show fades in from.
		if (!isShow)
		{
			frame.alpha = 0f;
			frame.gameObject.SetActive(false);
		}
	}

	public void Show(FloorData data, ZoneLevelData zoneLevelData)
	{
		floorData = data;
		_zoneLevelData = zoneLevelData;
		WorldMapController worldMap = MenuSceneSingleton<WorldMapController>.GetInstance();
		worldMap.currentStageId = data.stageId;
		worldMap.currentFloorId = data.floorId;
		worldMap.selectFloorInfo = data;

		floorNameLabel.text = data.floorName;
		stageNameLabel.text = zoneLevelData.zoneLevelName;
		staminaLabel.text = LM.Text("LABEL_STAMINA_USAGE", TranslationTable.MCSV) + ": " + data.stamina;
		waveLabel.text = LM.Text("LABEL_BATTLE_TOTAL_ROUND", TranslationTable.MCSV) + ": " + data.noOfWaves;
		descriptionLabel.text = data.Description;

		// Rows from the previous floor are destroyed first, so repeated Show calls never stack
		// lists.
		NGUITools.DestroyChildren(table.transform);
		if (data.floorLimitArr != null)
		{
			foreach (FloorData.FloorLimit limit in data.floorLimitArr)
			{
				FloorInfoListItem item = NGUITools.AddChild(table.gameObject, limitItemPrefab).GetComponent<FloorInfoListItem>();
				item.desc.text = LM.Text("LABEL_FLOORLIMIT_" + limit.type.ToString().ToUpper(), TranslationTable.MCSV) + " " + limit.value;
			}
		}
		foreach (JSONData.FloorVideo video in data.floorVideoes)
		{
			FloorInfoListVideo item = NGUITools.AddChild(table.gameObject, videoItemPrefab).GetComponent<FloorInfoListVideo>();
			item.url = video.videoUrl;
			item.thumbnailUrl = video.thumbnailUrl;
			item.description.text = video.description;
		}
		table.Reposition();

		isShow = true;
		enterFloor = false;
		frame.gameObject.SetActive(true);
		TweenAlpha.Begin(frame.gameObject, 0.2f, 1f, delayOnFade);
		if (onShow != null)
		{
			onShow(this, EventArgs.Empty);
		}
	}

	public void Hide()
	{
		// Repeated Hide calls return here, so onHide fires once per shown period.
		if (!isShow)
		{
			return;
		}
		isShow = false;
		TweenAlpha.Begin(frame.gameObject, 0.2f, 0f);
		// The deferred deactivation re-checks isShow, so a Show made during the 0.2 s fade-out
		// keeps the frame active.
		GameTools.DoAction(() => { if (!isShow) frame.gameObject.SetActive(false); }, 0.2f);
		if (onHide != null)
		{
			onHide(this, EventArgs.Empty);
		}
	}

	void Enter()
	{
		if (!CanEnter(floorData, _zoneLevelData))
		{
			return;
		}
		// Set before Hide so onHide listeners already see that the panel closed by entering, not
		// by the close button.
		enterFloor = true;
		Hide();
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuContent.Quest4);
	}

	/// <summary>
	/// Checks run in order: stamina, daily play count, required item. The first failure opens its
	/// dialog and returns false, so only one dialog shows. Example: the floor costs 8 stamina and
	/// the user has 5, so the restore dialog opens and the later checks are skipped.
	/// </summary>
	public static bool CanEnter(FloorData floorData, ZoneLevelData zoneLevelData)
	{
		if (YPData.userData.stamina < floorData.stamina)
		{
			DialogManager.GetInstance().ShowRestoreStaminaDialog(null, null, null, true);
			return false;
		}
		// Only DAILY_LIMIT stages are counted, and a stage absent from dailyPlayedStageIds passes.
		// With dailyLimit 3, a count of 3 blocks and a count of 2 passes.
		if (zoneLevelData.stageType == StageType.DAILY_LIMIT && YPData.userData.dailyPlayedStageIds.ContainsKey(floorData.stageId)
			&& YPData.userData.dailyPlayedStageIds[floorData.stageId] >= zoneLevelData.dailyLimit)
		{
			DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_DAILY_LIMIT_CHALLENGE_COUNT_TITLE", TranslationTable.MCSV), LM.Text("LABEL_DAILY_LIMIT_CHALLENGE_COUNT_CONTENT", TranslationTable.MCSV), null);
			return false;
		}
		// A null request or a quantity of 0 or less needs no item.
		if (floorData.floorItemRequest != null && floorData.floorItemRequest.itemQty > 0)
		{
			UserItem item = YPData.userData.itemData.GetUserItemFromId(floorData.floorItemRequest.itemId);
			if (item == null || item.count < floorData.floorItemRequest.itemQty)
			{
				DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_STAGE_ITEMNOTENOUGH", TranslationTable.MCSV), LM.Text("LABEL_STAGE_ITEMNOTENOUGH", TranslationTable.MCSV), null);
				return false;
			}
		}
		return true;
	}
}
