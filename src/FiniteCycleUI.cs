/*
 * Fills a finite-cycle event card from a ZoneLevelData: its name, remaining time, first-floor
 * rules, score, the count of the required item held, and one or two entry buttons. Init sorts the
 * floors by DisplayOrder, so floorList[0] drives enterButton and floorList[1], if there is one,
 * drives enterButtonHard. A button that is unlocked and affordable opens floor info; otherwise it
 * opens the SkillDialogController finite-cycle dialog, in mode 1 when locked and mode 0 otherwise.
 * The background comes from the ResourcesManager texture cache. On a cache miss, Init sets a flag
 * that Start's coroutine reads after two end-of-frame waits before loading the texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FiniteCycleUI : MonoBehaviour
{
	public ZoneLevelData stageData;

	public UITexture bgTexture;

	public UILabel stageNameLabel;

	public UILabel remainTimeLabel;

	public UILabel floorNameLabel;

	public UILabel stageRulesLabel;

	public SimpleButton enterButton;

	public UILabel totalPointLabel;

	public UILabel itemLabel;

	public SimpleButton bgButton;

	public UISprite lockSprite;

	public UIPanel panel;

	private bool _isInit;

	public SimpleButton enterButtonHard;

	public UISprite lockSpriteHard;

	public UILabel floorNameHard;

	private bool _isNeedDownload;

	private bool _Loading;

	public void Init(ZoneLevelData data)
	{
		stageData = data;
		// List.Sort reorders the caller's list in place, so every later [0] or [1] lookup follows
		// DisplayOrder.
		stageData.floorList.Sort((FloorData x, FloorData y) => x.DisplayOrder.CompareTo(y.DisplayOrder));
		_isInit = true;
		// The background button always opens the dialog in mode 0, whatever the lock state.
		SimpleCallback simpleCb = new SimpleCallback(delegate
		{
			MenuSceneSingleton<SkillDialogController>.GetInstance().ShowFiniteCycle(data, 0);
		});
		bgButton.Init(simpleCb, UnityEngine.EventSystems.EventTriggerType.PointerClick);
		stageNameLabel.text = data.zoneLevelName;
		// Needs at least one floor, since floorList[0] is read here and below without a count
		// check.
		floorNameLabel.text = data.floorList[0].floorName;
		remainTimeLabel.text = ServerTime.TimeStampToRemainTime(data.endDate);
		// The item is looked up only when floor 0 requests one. text3 then becomes the enabled
		// button caption, formatted with the quantity and item name; otherwise it stays empty.
		Item itemFromId = (data.floorList[0].floorItemRequest != null) ? YPData.itemData.GetItemFromId(data.floorList[0].floorItemRequest.itemId) : null;
		string text3 = (itemFromId != null) ? string.Format(LM.Text("LABEL_FINITEWHEEL_ITEM", TranslationTable.MCSV), data.floorList[0].floorItemRequest.itemQty, itemFromId.name) : string.Empty;
		string text4 = string.Empty;
		if (data.floorList[0].floorLimitArr != null)
		{
			// Each limit adds a space, a localized limit name with ": ", and then its value; a
			// type with no case adds only the value. Example: 5 waves and a TurnLimit of 20 give
			// "(<round label> 5 <limit label>: 20)".
			for (int i = 0; i < data.floorList[0].floorLimitArr.Length; i++)
			{
				text4 += " ";
				switch (data.floorList[0].floorLimitArr[i].type)
				{
				case FloorLimitType.DiamondUse:
					text4 = text4 + LM.Text("LABEL_FINITECYCLE_LIMIT1", TranslationTable.MCSV) + ": ";
					break;
				case FloorLimitType.TimeLimit:
					text4 = text4 + LM.Text("LABEL_FINITECYCLE_LIMIT2", TranslationTable.MCSV) + ": ";
					break;
				case FloorLimitType.TimeRoundLimit:
					text4 = text4 + LM.Text("LABEL_FINITECYCLE_LIMIT3", TranslationTable.MCSV) + ": ";
					break;
				case FloorLimitType.TurnLimit:
					text4 = text4 + LM.Text("LABEL_FINITECYCLE_LIMIT4", TranslationTable.MCSV) + ": ";
					break;
				}
				text4 += data.floorList[0].floorLimitArr[i].value.ToString();
			}
		}
		stageRulesLabel.text = "(" + LM.Text("LABEL_BATTLE_TOTAL_ROUND", TranslationTable.MCSV) + " " + data.floorList[0].noOfWaves + text4 + ")";
		// True when no item is requested; a missing user item counts as 0. Example: it needs 3 and
		// the player holds 2, so it is false. This single check from floor 0 gates both buttons.
		bool flag = true;
		FloorData.FloorItemRequest floorItemRequest = data.floorList[0].floorItemRequest;
		int num = 0;
		if (floorItemRequest != null)
		{
			UserItem userItemFromId = YPData.userData.itemData.GetUserItemFromId(floorItemRequest.itemId);
			if (userItemFromId != null)
			{
				num = userItemFromId.count;
			}
			flag = num >= floorItemRequest.itemQty;
		}
		int num2 = 0;
		// The score defaults to 0 when the user has no entry for this zone. "{0:n0}" adds group
		// separators, so 12345 shows as 12,345 under an English culture.
		if (YPData.userData.eventStageDic.ContainsKey(data.zoneLevelId))
		{
			num2 = YPData.userData.eventStageDic[data.zoneLevelId];
		}
		totalPointLabel.text = LM.Text("LABEL_FINITECYCLE_SCORE2", TranslationTable.MCSV) + ": " + string.Format("{0:n0}", num2);
		itemLabel.text = ((itemFromId != null) ? itemFromId.name : string.Empty) + ": " + PublicString.ToCommaString(num);
		// The first button is unlocked by finding the zone's own zoneLevelId in
		// unlockedFloorIdList.
		bool flag2 = data.floorList.Count > 0 && YPData.floors.unlockedFloorIdList.Contains(data.zoneLevelId);
		if (flag2)
		{
			if (flag)
			{
				SimpleCallback simpleCb2 = new SimpleCallback(delegate
				{
					FloorData floorData = data.floorList[0];
					MenuSceneSingleton<WorldMapController>.GetInstance().floorInfo.Show(floorData, data);
				});
				// Unlocked and affordable: opens the first floor's info, shows the item cost
				// caption, uses normal colour and hides the lock.
				enterButton.Init(simpleCb2, text3, UnityEngine.EventSystems.EventTriggerType.PointerClick);
				enterButton.uiSpriteArr[0].color = PublicColor.DefaultColor;
				lockSprite.gameObject.SetActive(false);
			}
			else
			{
				SimpleCallback simpleCb3 = new SimpleCallback(delegate
				{
					MenuSceneSingleton<SkillDialogController>.GetInstance().ShowFiniteCycle(data, 0);
				});
				// Unlocked but short of items: dimmed, locked, with a not-enough caption, and a
				// click opens the dialog in mode 0.
				enterButton.Init(simpleCb3, LM.Text("LABEL_STAGE_ITEMNOTENOUGH", TranslationTable.MCSV), UnityEngine.EventSystems.EventTriggerType.PointerClick);
				enterButton.uiSpriteArr[0].color = PublicColor.Dim;
				lockSprite.gameObject.SetActive(true);
			}
		}
		else
		{
			SimpleCallback simpleCallback = new SimpleCallback(delegate
			{
				MenuSceneSingleton<SkillDialogController>.GetInstance().ShowFiniteCycle(data, 1);
			});
			enterButton.Init(simpleCallback, LM.Text("LABEL_FINITEWHEEL_LOCKED", TranslationTable.MCSV), UnityEngine.EventSystems.EventTriggerType.PointerClick);
			enterButton.uiSpriteArr[0].color = PublicColor.Dim;
			lockSprite.gameObject.SetActive(true);
		}
		// The second button is unlocked only when a second floor exists and its own floorId is
		// unlocked. With one floor it is set up as locked here and then hidden below.
		flag2 = data.floorList.Count > 1 && YPData.floors.unlockedFloorIdList.Contains(data.floorList[1].floorId);
		if (flag2)
		{
			if (flag)
			{
				SimpleCallback simpleCb4 = new SimpleCallback(delegate
				{
					FloorData floorData2 = data.floorList[1];
					MenuSceneSingleton<WorldMapController>.GetInstance().floorInfo.Show(floorData2, data);
				});
				enterButtonHard.Init(simpleCb4, text3, UnityEngine.EventSystems.EventTriggerType.PointerClick);
				enterButtonHard.uiSpriteArr[0].color = PublicColor.DefaultColor;
				lockSpriteHard.gameObject.SetActive(false);
			}
			else
			{
				SimpleCallback simpleCb5 = new SimpleCallback(delegate
				{
					MenuSceneSingleton<SkillDialogController>.GetInstance().ShowFiniteCycle(data, 0);
				});
				enterButtonHard.Init(simpleCb5, LM.Text("LABEL_STAGE_ITEMNOTENOUGH", TranslationTable.MCSV), UnityEngine.EventSystems.EventTriggerType.PointerClick);
				enterButtonHard.uiSpriteArr[0].color = PublicColor.Dim;
				lockSpriteHard.gameObject.SetActive(true);
			}
		}
		else
		{
			SimpleCallback simpleCallback2 = new SimpleCallback(delegate
			{
				MenuSceneSingleton<SkillDialogController>.GetInstance().ShowFiniteCycle(data, 1);
			});
			enterButtonHard.Init(simpleCallback2, LM.Text("LABEL_FINITEWHEEL_LOCKED", TranslationTable.MCSV), UnityEngine.EventSystems.EventTriggerType.PointerClick);
			enterButtonHard.uiSpriteArr[0].color = PublicColor.Dim;
			lockSpriteHard.gameObject.SetActive(true);
		}
		// Two floors: two 200-wide buttons at x -110 and 110, with 25-point floor names. One
		// floor: a single centred 300-wide button with a 35-point name, and the hard widgets
		// hidden.
		if (data.floorList.Count > 1)
		{
			enterButton.gameObject.SetActive(true);
			enterButton.GetComponent<UISprite>().width = 200;
			enterButton.transform.localPosition = new Vector3(-110f, 178f, 0f);
			floorNameLabel.fontSize = 25;
			enterButtonHard.gameObject.SetActive(true);
			enterButtonHard.GetComponent<UISprite>().width = 200;
			enterButtonHard.transform.localPosition = new Vector3(110f, 178f, 0f);
			floorNameHard.gameObject.SetActive(true);
			floorNameHard.text = data.floorList[1].floorName;
			floorNameHard.fontSize = 25;
		}
		else
		{
			enterButton.gameObject.SetActive(true);
			enterButton.GetComponent<UISprite>().width = 300;
			enterButton.transform.localPosition = new Vector3(0f, 178f, 0f);
			floorNameLabel.fontSize = 35;
			enterButtonHard.gameObject.SetActive(false);
			floorNameHard.gameObject.SetActive(false);
		}
		// The cache key is "FiniteCycle_" plus the zone id. A hit assigns the texture now; a miss
		// leaves the download to Start.
		if (ResourcesManager.GetInstance().textureDic.ContainsKey("FiniteCycle_" + data.zoneLevelId))
		{
			bgTexture.mainTexture = ResourcesManager.GetInstance().textureDic["FiniteCycle_" + data.zoneLevelId];
		}
		else
		{
			_isNeedDownload = true;
			_Loading = false;
		}
	}

	private IEnumerator Start()
	{
		// Lays out both floor-name labels after the frame ends. It recomputes their text and
		// anchors once, then limits anchor updates to OnEnable and lets their height grow with the
		// text.
		yield return new WaitForEndOfFrame();
		floorNameLabel.ProcessText();
		floorNameLabel.UpdateAnchors();
		floorNameLabel.updateAnchors = UIRect.AnchorUpdate.OnEnable;
		floorNameLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
		floorNameHard.ProcessText();
		floorNameHard.UpdateAnchors();
		floorNameHard.updateAnchors = UIRect.AnchorUpdate.OnEnable;
		floorNameHard.overflowMethod = UILabel.Overflow.ResizeHeight;
		yield return new WaitForEndOfFrame();
		// Loads only when Init recorded a cache miss. The flag is cleared first, so a load is
		// tried only once per run of Start.
		if (_isNeedDownload)
		{
			_isNeedDownload = false;
			yield return StartCoroutine(loadTexture("FiniteCycle_" + stageData.zoneLevelId));
		}
	}

	private IEnumerator loadTexture(string name)
	{
		_Loading = true;
		// Skips the load if another caller has already cached the texture meanwhile. If loading
		// fails to add the key, bgTexture is left unchanged.
		if (!ResourcesManager.GetInstance().textureDic.ContainsKey(name))
		{
			yield return StartCoroutine(ResourcesManager.GetInstance().LoadTextureToDic(name));
		}
		if (ResourcesManager.GetInstance().textureDic.ContainsKey(name))
		{
			bgTexture.mainTexture = ResourcesManager.GetInstance().textureDic[name];
		}
		_Loading = false;
		_isNeedDownload = false;
	}
}
