/*
 * Sets up a stage detail button from FloorData: a click callback for unlocked stages that selects
 * and loads the stage, plus the monster icon, floor name and remaining time. A top-bar sprite and
 * a localized type label are chosen by stage type, and a clear or new badge is shown. Floors not
 * yet completed are marked new, and Update fades their badge with AnimationHelper.globalAlpha.
 */
using UnityEngine;

public class StageInfoButton : SimpleButton {
	public FloorData floorData;
	public GameObject goCardBtnHolder;
	public MHLabel floorNameLabel;
	public MHLabel stageTypeLabel;
	public UISprite stageTypeSprite;
	public UISprite stageTopBarSprite;
	public MHLabel remainTimelabel;
	public UISprite newSprite;
	public UISprite monsterIcon;
	public bool isNew = false;


	public void Init(FloorData data, ReturnJSONData.LoginData.StageBonusEvent bonusEvent = null){
		floorData = data;

		if(!data.zoneLevelData.isLocked){
			SimpleCallback cb = new SimpleCallback(()=>{
				MenuSceneSingleton<WorldMapController>.GetInstance().currentStageId = data.zoneLevelData.zoneLevelId;
				MenuSceneSingleton<WorldMapController>.GetInstance().LoadSelectedSubZone();
			});
			Init(cb);
		}
		
		// The sprite-sheet id selects the icon atlas and doubles as the icon's depth, so icons
		// from different sheets draw at different depths.
		int spriteSheetId = GameMaths.GetMonsterSpriteSheetId(data.monsterIconId);
		
		monsterIcon.atlas = MenuSceneSingleton<MenuController>.GetInstance().listViewMonsterIconDic[spriteSheetId];
		monsterIcon.spriteName = data.monsterIconId.ToString();
		monsterIcon.depth = spriteSheetId;

		floorNameLabel.text = data.stageName;
		ZoneLevelData zoneLevelData = data.zoneLevelData;

		string timeString = string.Empty;

		// Zero in either date counts as unset; with both set, the label counts down to endDate.
		if (data.zoneLevelData.startDate != 0 && data.zoneLevelData.endDate != 0) {
			remainTimelabel.text = ServerTime.TimeStampToRemainTime(data.zoneLevelData.endDate);
		}else if(data.zoneLevelData.stageType == StageType.URGENT) {
			// Uses the first urgent window that contains the current time, with both ends
			// inclusive; if none matches, the label keeps its current text and stays visible.
			for(int i = 0; i < YPData.notifications.urgentStages.Length; i++) 
			{
				long startStamp = YPData.notifications.urgentStages[i].startTimestamp;
				long endStamp = YPData.notifications.urgentStages[i].endTimestamp;
				long currentTimestamp = ServerTime.getCurrentTimeStamp(0);

				if(currentTimestamp >= startStamp && currentTimestamp <= endStamp){

					remainTimelabel.text = ServerTime.TimeStampToRemainTime(endStamp);

					break;
				}
			}
		}else{
			remainTimelabel.gameObject.SetActive(false);
		}

		// BIWEEKLY and WEEKLY, SIDE_STORY and FINITE_CYCLE, and ONE_OFF and DAILY_LIMIT share top
		// bars, while TESTING and unlisted types keep the current sprite.
		switch(data.zoneLevelData.stageType)
		{
			case StageType.MAIN_STORY : 
				stageTopBarSprite.spriteName = "Right Menu Highlight02"; 
			break;
			
			case StageType.DAILY : 
				stageTopBarSprite.spriteName = "Right Menu Highlight03"; 
			break;
			
			case StageType.BIWEEKLY : 
				stageTopBarSprite.spriteName = "Right Menu Highlight05"; 
			break;
			
			case StageType.WEEKLY : 
					stageTopBarSprite.spriteName = "Right Menu Highlight05"; 
			break;
			
			case StageType.TESTING : 
			break;
			
			case StageType.URGENT : 
				stageTopBarSprite.spriteName = "Right Menu Highlight04"; 
			break;
			
			case StageType.ONE_OFF : 
			case StageType.DAILY_LIMIT :
				stageTopBarSprite.spriteName = "Right Menu Highlight06"; 
			break;
			
			case StageType.CHALLENGE : 
				stageTopBarSprite.spriteName = "Right Menu Highlight07"; 
			break;
			
			case StageType.ENDLESS_CYCLE : 
				stageTopBarSprite.spriteName = "Right Menu Highlight09"; 
			break;
			
			case StageType.SIDE_STORY : 
				stageTopBarSprite.spriteName = "Right Menu Highlight08"; 
			break;
			case StageType.FINITE_CYCLE : 
				stageTopBarSprite.spriteName = "Right Menu Highlight08"; 
				break;
		}

		// The type sprite is always hidden here; the text label, when assigned, shows the stage
		// type instead.
		stageTypeSprite.gameObject.SetActive(false);
		if (stageTypeLabel != null)
        {
            string stageTypeText = string.Empty;
			// FINITE_CYCLE and unlisted types have no case, so the label is set to an empty
			// string.
			switch(zoneLevelData.stageType)
			{
				case StageType.MAIN_STORY : 
					stageTypeText = LM.Text ("LABEL_STAGE_MAIN");
				break;
				
				case StageType.DAILY : 
					stageTypeText = LM.Text ("LABEL_STAGE_DAILYMISSION");
				break;

				case StageType.BIWEEKLY : 
					stageTypeText = LM.Text ("LABEL_STAGE_BIWEEK");
				break;

				case StageType.WEEKLY : 
					stageTypeText = LM.Text ("LABEL_STAGE_ONEWEEK");
				break;

			case StageType.TESTING : 
				stageTypeText = LM.Text ("LABEL_STAGE_TEST","測試關卡","Test Stage");
				break;

				case StageType.URGENT : 
					stageTypeText = LM.Text ("LABEL_STAGE_URGENT");
				break;

				case StageType.ONE_OFF : 
				stageTypeText = LM.Text ("LABEL_STAGE_ONEOFF");
				break;
				case StageType.CHALLENGE : 
				stageTypeText = LM.Text ("LABEL_STAGE_DAILY");
				break;
				case StageType.ENDLESS_CYCLE : 
					stageTypeText = LM.Text ("LABEL_STAGE_IFCYCLE");
				break;
				case StageType.SIDE_STORY : 
					stageTypeText = LM.Text ("LABEL_STAGE_STCYCLE");
				break;
			    case StageType.DAILY_LIMIT :
			        stageTypeText = LM.Text("LABEL_STAGE_DAILYLIMIT");
			    break;
			}

            stageTypeLabel.gameObject.SetActive(true);
			stageTypeLabel.text = stageTypeText;
        }

		// Completed floors show the clear badge and do not fade; others show the new badge and
		// fade. Either badge is shown and sized to its sprite.
		if (YPData.floors.completedFloorIdList.Contains(data.floorId)) {
			isNew = false;
			newSprite.spriteName = "CLEAR_02_r";
		} else {
			isNew = true;
			newSprite.spriteName = "new_05";
		}
		
		newSprite.gameObject.SetActive(true);
		newSprite.MakePixelPerfect();
	}
	
	protected override void Update()
	{
        // Fading applies only to new floors; base.Update keeps the click cooldown running.
        if (isNew)
        {
            newSprite.alpha = AnimationHelper.globalAlpha;
        }
		base.Update();
	}

    public void OnDestroy()
    {

    }
}
