/// <summary>
/// Shows one stage from stageList as a type sprite and a name label, and steps through the list
/// when it holds more than one entry. Init must run first: with several stages it subscribes
/// ChangeDisplay to AnimationHelper.globalAlphaDelegate, so each time the delegate fires the next
/// stage is shown. Meanwhile Update keeps both widgets' alpha tied to AnimationHelper.globalAlpha.
/// A single stage is drawn once at full alpha and never changes.
/// </summary>
public class EventStageDisplay : UnityEngine.MonoBehaviour
{
	public System.Collections.Generic.List<ZoneLevelData> stageList;

	public UISprite stageTypeSprite;

	public UILabel stageLabel;

	public int currentIndex;

	public void Update()
	{
		if (stageList.Count > 1)
		{
			stageTypeSprite.alpha = AnimationHelper.globalAlpha;
			stageLabel.alpha = AnimationHelper.globalAlpha;
		}
	}

	public void Init(System.Collections.Generic.List<ZoneLevelData> list)
	{
		stageList = list;
		if (list.Count == 1)
		{
			stageTypeSprite.alpha = 1f;
			stageLabel.alpha = 1f;
		}
		else
		{
			stageTypeSprite.alpha = AnimationHelper.globalAlpha;
			stageLabel.alpha = AnimationHelper.globalAlpha;
			AnimationHelper.globalAlphaDelegate += ChangeDisplay;
		}
		Display();
	}

	private void Display()
	{
		// currentIndex names the stage to show now; it then advances and wraps to 0. Example: with
		// three stages, the indices shown run 0, 1, 2, 0.
		ZoneLevelData zoneLevelData = stageList[currentIndex];
		// A stage type with no case here keeps whatever spriteName was set before.
		switch (zoneLevelData.stageType)
		{
		case StageType.MAIN_STORY:
			stageTypeSprite.spriteName = "MAIN_STORY";
			break;
		case StageType.DAILY:
			stageTypeSprite.spriteName = "DAILY";
			break;
		case StageType.BIWEEKLY:
			stageTypeSprite.spriteName = "BIWEEKLY";
			break;
		case StageType.WEEKLY:
			stageTypeSprite.spriteName = "WEEKLY";
			break;
		case StageType.TESTING:
			stageTypeSprite.spriteName = "TESTING";
			break;
		case StageType.URGENT:
			stageTypeSprite.spriteName = "URGENT";
			break;
		case StageType.ONE_OFF:
			stageTypeSprite.spriteName = "ONE_OFF";
			break;
		case StageType.CHALLENGE:
			stageTypeSprite.spriteName = "CHALLENGE";
			break;
		case StageType.ENDLESS_CYCLE:
			stageTypeSprite.spriteName = "ENDLESS_CYCLE";
			break;
		case StageType.FINITE_CYCLE:
			stageTypeSprite.spriteName = "FINITE_CYCLE";
			break;
		case StageType.SIDE_STORY:
			stageTypeSprite.spriteName = "STORY";
			break;
		case StageType.DAILY_LIMIT:
			stageTypeSprite.spriteName = "DAILY_LIMIT";
			break;
		}
		// Resizes the sprite to the natural size of the newly chosen sprite.
		stageTypeSprite.MakePixelPerfect();
		stageLabel.text = zoneLevelData.zoneLevelName;
		currentIndex++;
		if (currentIndex == stageList.Count)
		{
			currentIndex = 0;
		}
	}

	private void ChangeDisplay()
	{
		// While the menu is not ready, nothing is shown and currentIndex does not advance, so no
		// stage is passed over.
		if (MenuSceneSingleton<MenuController>.GetInstance().isStageDisplayReady)
		{
			Display();
		}
	}

	public void OnDisable()
	{
		// Uses the same test as Init, so only instances that subscribed will unsubscribe.
		if (stageList.Count > 1)
		{
			AnimationHelper.globalAlphaDelegate -= ChangeDisplay;
		}
	}
}
