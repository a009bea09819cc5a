/*
 * Sets up a world-map stage button from OptionData: title, scene thumbnail, stage-type badge, lock
 * and bonus markers, and, for unlocked stages, a click callback that selects and loads the stage
 * through WorldMapController. Stages not yet completed and not level-locked are marked new. For
 * those, ChangeStageTypeSprite is subscribed to AnimationHelper.globalAlphaDelegate to alternate
 * the type label with the new badge by globalBool, Update fades both with globalAlpha, and
 * OnDestroy removes the subscription.
 */
using UnityEngine;

public class StageButton : SimpleButton {
	public OptionData optionData;
	public MHLabel stageTypeLabel;
	public UISprite mainSprite;
	public UISprite bonusSprite;
	public UISprite glow;
	public UISprite stageTypeSprite;
	public UISprite newSprite;
	public UISprite bonusSprite2;
	public GameObject objLock;
	private string _stageSpriteName;

	public bool isNew = false;
	public bool isMainStory;

	public void Init(OptionData data, ReturnJSONData.LoginData.StageBonusEvent bonusEvent = null){
		optionData = data;
		stageTypeLabel.text = data.zoneLevelData.zoneLevelName;
		bonusSprite.gameObject.SetActive(false);
		mainSprite.atlas = ResourcesManager.GetInstance().sceneAtlasDic[0];
		mainSprite.spriteName = data.zoneLevelData.sceneId.ToString();

		// A locked stage shows the lock sprite and registers no click callback here.
		if(data.zoneLevelData.isLocked){
			bonusSprite.gameObject.SetActive(true);
			bonusSprite.spriteName = "Lock new";
		}else{
			// The lambda captures data, so a click selects this button's zoneLevelId.
			SimpleCallback cb = new SimpleCallback(()=>{
				MenuSceneSingleton<WorldMapController>.GetInstance().currentStageId = data.zoneLevelData.zoneLevelId;
				MenuSceneSingleton<WorldMapController>.GetInstance().LoadSelectedSubZone();
			});
			Init(cb);
		}

		// Glow

		glow.gameObject.SetActive(true);

		// MAIN_STORY hides the type sprite; the other listed types pick a sprite by name, and an
		// unlisted type keeps the sprite's previous name.
		switch(data.zoneLevelData.stageType)
		{
			case StageType.MAIN_STORY :
				stageTypeSprite.gameObject.SetActive(false);
				isMainStory = true;
			break;
			
			case StageType.DAILY : 
				stageTypeSprite.spriteName = "DAILY";
			break;

			case StageType.BIWEEKLY : 
				stageTypeSprite.spriteName = "BIWEEKLY";
			break;

			case StageType.WEEKLY : 
				stageTypeSprite.spriteName = "WEEKLY";
			break;

			case StageType.TESTING : 
				stageTypeSprite.spriteName = "TESTING";
			break;

			case StageType.URGENT : 
				stageTypeSprite.spriteName = "URGENT";
			break;

			case StageType.ONE_OFF : 
				stageTypeSprite.spriteName = "ONE_OFF";
			break;
			case StageType.CHALLENGE : 
				stageTypeSprite.spriteName = "CHALLENGE";
			break;
			case StageType.ENDLESS_CYCLE : 
				stageTypeSprite.spriteName = "ENDLESS_CYCLE";
			break;
			case StageType.SIDE_STORY : 
				stageTypeSprite.spriteName = "STORY";
			break;
			case StageType.FINITE_CYCLE: 
				stageTypeSprite.spriteName = "FINITE_CYCLE";
				break;
			case StageType.DAILY_LIMIT : 
				stageTypeSprite.spriteName = "DAILY_LIMIT";
			break;
		}
        // Saved so ChangeStageTypeSprite can restore this name.
        _stageSpriteName = stageTypeSprite.spriteName;   
        // Endless-cycle stages are locked below user level 15: at level 14 the lock overlay shows
        // and the stage is never marked new.
        bool shouldShowLock = data.zoneLevelData.stageType == StageType.ENDLESS_CYCLE && YPData.userData.lv < 15;
        isNew = !YPData.floors.completedStageIdList.Contains(data.zoneLevelData.zoneLevelId) && !shouldShowLock;

        // The lock overlay wins over the bonus marker. A bonus shows only strictly between its
        // start and end timestamps; outside that window, or with no bonus entry, the marker shows
        // only for locked stages, keeping the lock sprite set earlier.
        if (shouldShowLock)
        {
            objLock.SetActive(true);
            bonusSprite.gameObject.SetActive(false);
        }
        else if (MenuSceneSingleton<WorldMapController>.GetInstance().bonusStageDic.ContainsKey(data.zoneLevelData.zoneLevelId))
        {
            if (ServerTime.getCurrentTimeStamp(0) > MenuSceneSingleton<WorldMapController>.GetInstance().bonusStageDic[data.zoneLevelData.zoneLevelId].startTimestamp
                && ServerTime.getCurrentTimeStamp(0) < MenuSceneSingleton<WorldMapController>.GetInstance().bonusStageDic[data.zoneLevelData.zoneLevelId].endTimestamp)
            {
                bonusSprite.gameObject.SetActive(true);
                bonusSprite.spriteName = "Bonus";
                bonusSprite.MakePixelPerfect();
            }
            else
            {
                bonusSprite.gameObject.SetActive(data.zoneLevelData.isLocked);
            }
        }
        else
        {
            bonusSprite.gameObject.SetActive(data.zoneLevelData.isLocked);
        }

		bonusSprite2.gameObject.SetActive(false);
		
        if (isNew)
        {
            // Subscribing and then calling at once sets the initial state; removal in OnDestroy
            // works with a fresh delegate because delegates compare by target and method.
            AnimationHelper.globalAlphaDelegate += new AnimationHelper.GlobalAlphaDelegate(ChangeStageTypeSprite);
            ChangeStageTypeSprite();
        }
        else
        {
            newSprite.gameObject.SetActive(false);
            stageTypeLabel.gameObject.SetActive(true);
        }

		// The sprite is first set to its native size, then scaled down to 0.8.
		stageTypeSprite.MakePixelPerfect ();
		stageTypeSprite.transform.localScale = new Vector3(0.8f, 0.8f, 1);
	}

	public void SetSelected(bool isSelected){
		if(isSelected){
			glow.gameObject.SetActive(true);
		}else{
			glow.gameObject.SetActive(false);
		}
	}
	
	protected override void Update()
	{
        // Fading applies only to new stages; base.Update still runs to keep the click cooldown
        // advancing.
        if (isNew)
        {
            stageTypeLabel.alpha = AnimationHelper.globalAlpha;
            newSprite.alpha = AnimationHelper.globalAlpha;
        }
		base.Update();
	}

	public void ChangeStageTypeSprite()
	{
        if (AnimationHelper.globalBool)
        {
            stageTypeLabel.gameObject.SetActive(true);
            newSprite.gameObject.SetActive(false);
			stageTypeSprite.spriteName = _stageSpriteName;
        }
        else
        {
            stageTypeLabel.gameObject.SetActive(false);
            newSprite.gameObject.SetActive(true);
        }
	}

    public void OnDestroy()
    {
        // isNew is read again here, so it must still be true for the handler added in Init to be
        // removed.
        if (isNew)
        {
            AnimationHelper.globalAlphaDelegate -= new AnimationHelper.GlobalAlphaDelegate(ChangeStageTypeSprite);
        }
    }

}
