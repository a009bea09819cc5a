/*
 * Fills a friend card view from the data: name, status, login time, a level or cooldown line, an
 * attribute icon and a monster icon, plus request and cancel labels taken as given. Each button
 * closes the dialog first and then fires its callback from the data if one is set.
 */
using System;

public class FriendRequestDialog : BaseDialog
{
	public UILabel title;

	public UILabel friendName;

	public UILabel friendType;

	public UILabel friendStaus;

	public UILabel monsterLevel_CD;

	public UILabel friendLoginTime;

	public UISprite attributeBall;

	public UISprite friendIcon;

	public UILabel requestLabel;

	public UILabel cancelLabel;

	private FriendRequestDialogData _data;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (FriendRequestDialogData)data;
		if (!string.IsNullOrEmpty(this._data.title))
		{
			this.title.text = this._data.title;
		}
		this.friendName.text = this._data.name;
		if (this._data != null)
		{
			this.friendType.text = LM.Text("LABEL_PLYTITLE", TranslationTable.MCSV);
		}
		Card card = this._data.card;
		// Max-level cards show "MAX" in place of the level number.
		string text = (!card.isLvMax) ? card.level.ToString() : "MAX";
		int num = this._data.card.activeSkillCoolDown(0);
		// With a positive cooldown, a cooldown string s and level 20, the label spans two lines,
		// "CP:s" then "Lv.20"; otherwise it reads just "Lv.20".
		if (num > 0)
		{
			this.monsterLevel_CD.text = string.Format("CP:{0}{2}Lv.{1}", card.activeSkillCoolDownString(0), text, Environment.NewLine);
		}
		else
		{
			this.monsterLevel_CD.text = "Lv." + text;
		}
		this.friendStaus.text = this._data.status;
		this.friendLoginTime.text = LM.Text("LABEL_LOGINTIME", TranslationTable.MCSV) + ": " + this._data.login;
		// The atlas is chosen by the monster's sprite sheet id, and the sprite name by indexing
		// PublicString.intStringArr with monsterId.
		this.friendIcon.atlas = MenuSceneSingleton<MenuController>.GetInstance().listViewMonsterIconDic[GameMaths.GetMonsterSpriteSheetId(this._data.card.monsterId)];
		// The lowercase attribute name is only a default. The switch then overrides it for the
		// five listed attributes, mapping Thunder to icon_storm and Nihility to icon_none.
		this.attributeBall.spriteName = "icon_" + this._data.card.attribute.ToString().ToLower();
		switch (this._data.card.attribute)
		{
		case AttributeType.Fire:
			this.attributeBall.spriteName = "icon_fire";
			break;
		case AttributeType.Water:
			this.attributeBall.spriteName = "icon_water";
			break;
		case AttributeType.Wind:
			this.attributeBall.spriteName = "icon_wind";
			break;
		case AttributeType.Thunder:
			this.attributeBall.spriteName = "icon_storm";
			break;
		case AttributeType.Nihility:
			this.attributeBall.spriteName = "icon_none";
			break;
		}
		this.friendIcon.spriteName = PublicString.intStringArr[this._data.card.monsterId];
		this.requestLabel.text = this._data.requestText;
		this.cancelLabel.text = this._data.cancelText;
	}

	public void OnRequestButtonClicked()
	{
		DialogManager.GetInstance().CloseDialog();
		if (this._data != null && this._data.requestCallback != null)
		{
			this._data.requestCallback.SendCallback();
		}
	}

	public void OnCancelButtonClicked()
	{
		DialogManager.GetInstance().CloseDialog();
		if (this._data != null && this._data.cancelCallback != null)
		{
			this._data.cancelCallback.SendCallback();
		}
	}
}
