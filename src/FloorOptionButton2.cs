/// <summary>
/// Renders one floor as a list row. Init fills the monster icon, floor name, stamina cost, wave
/// count and clear state from FloorData, and OnEnable stretches the main sprite to the UI root's
/// width. A click while the menu shows Quest3 content stores this floor as WorldMapController's
/// selection and shifts the middle content to 7; the click sound plays on every click.
/// </summary>
public class FloorOptionButton2 : UnityEngine.MonoBehaviour
{
	public FloorData stageInfo;

	public UISprite mainPart;

	public UISprite monsterIcon;

	public UISprite lowerBar;

	public UILabel floorLabel;

	public UILabel limitLabel;

	public UILabel staminaLabel;

	public UILabel waveLabel;

	public UILabel clearLabel;

	public UISprite[] achievenmentArr;

	public UISprite new_clear_sprite;

	private void Awake()
	{
		floorLabel.transform.localPosition = GameTools.V3(floorLabel.transform.localPosition.x, floorLabel.transform.localPosition.y, floorLabel.transform.localPosition.z);
	}

	public void OnEnable()
	{
		// The width is manualWidth minus a margin scaled from 50 at a 640 base, minus 5 more.
		// Example: manualWidth 720 gives a scale of 1.125, b = 56, and a width of 659.
		float num = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth / 640f;
		int b = (int)(num * 50f);
		mainPart.width = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth - b - 5;
	}

	public void Init(FloorData info)
	{
		stageInfo = info;
		// The sprite sheet id selects the atlas from MenuController's dictionary and also serves
		// as the draw depth. The icon id is the sprite name, and MarkAsChanged makes the widget
		// redraw with the new atlas.
		int monsterSpriteSheetId = GameMaths.GetMonsterSpriteSheetId(info.monsterIconId);
		monsterIcon.atlas = MenuSceneSingleton<MenuController>.GetInstance().listViewMonsterIconDic[monsterSpriteSheetId];
		monsterIcon.spriteName = info.monsterIconId.ToString();
		monsterIcon.depth = monsterSpriteSheetId;
		monsterIcon.MarkAsChanged();
		floorLabel.text = info.floorName;
		limitLabel.text = string.Empty;
		staminaLabel.text = LM.Text("LABEL_STAMINA_USAGE", TranslationTable.MCSV) + ": " + info.stamina;
		waveLabel.text = LM.Text("LABEL_BATTLESTAGE_NO", TranslationTable.MCSV) + ": " + info.noOfWaves;
		// A cleared floor shows the "CLEAR" label and hides the new-clear sprite; an uncleared
		// floor does the reverse.
		if (info.isClear)
		{
			clearLabel.gameObject.SetActive(true);
			clearLabel.text = "CLEAR";
			new_clear_sprite.gameObject.SetActive(false);
		}
		else
		{
			clearLabel.gameObject.SetActive(false);
			new_clear_sprite.gameObject.SetActive(true);
		}
		if (info.isHasAchievement)
		{
			MHExtension.ForEach<UISprite>(achievenmentArr, delegate(UISprite a)
			{
				a.gameObject.SetActive(false);
			});
		}
		else
		{
			MHExtension.ForEach<UISprite>(achievenmentArr, delegate(UISprite a)
			{
				a.gameObject.SetActive(false);
			});
		}
	}

	public void OnClick()
	{
		if (MenuSceneSingleton<MenuController>.GetInstance().currentMCO.content == MenuContent.Quest3)
		{
			MenuSceneSingleton<WorldMapController>.GetInstance().selectFloorInfo = stageInfo;
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(7);
		}
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
	}
}
