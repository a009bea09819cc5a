/*
 * Confirmation dialog for selling a list of monsters. It shows the count and the coin change,
 * spawns one pooled card icon per monster into the grid, and resizes its background and chain
 * tweens to the rows. A warning label appears only when hasRare is set. Buttons are disabled in
 * Init, enabled by OnShowCompleted and disabled again by Close. The pooled icons go back to
 * ObjectPoolHelper in OnCloseCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecomposeDialog : BaseDialog
{
	public UISprite[] monsterIcons;

	public UITable iconsTable;

	public UIGrid iconsGrid;

	public UILabel titleLabel;

	public UILabel rareMessageLabel;

	public UILabel decomposeMessageLabel;

	public UILabel decomposeResultLabel;

	public UIButton cancelButton;

	public UILabel cancelL;

	public UIButton confirmButton;

	public UILabel confirmL;

	public UISprite background;

	public TweenPosition topChainTween;

	public TweenPosition bottomChainTween;

	private DecomposeDialogData _data;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (DecomposeDialogData)data;
		this.titleLabel.text = LM.Text("LABEL_SELL", TranslationTable.MCSV);
		this.confirmL.text = LM.Text("LABEL_OK", TranslationTable.MCSV);
		this.cancelL.text = LM.Text("LABEL_CANCEL", TranslationTable.MCSV);
		this.decomposeMessageLabel.text = string.Format(LM.Text("DIALOG_SELL_HERO", TranslationTable.MCSV), new object[]
		{
			this._data.monsterIdList.Count
		});
		this.decomposeResultLabel.text = string.Format(LM.Text("DIALOG_SELL_COIN", TranslationTable.MCSV), PublicString.ToCommaString(this._data.fromCoins), PublicString.ToCommaString(this._data.toCoins));
		GameObject @object = null;
		LightCardButton lightCardButton = null;
		for (int i = 0; i < this._data.monsterIdList.Count; i++)
		{
			int monsterID = this._data.monsterIdList[i];
			@object = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(ObjectType.dNewCardIcon, this.iconsGrid.gameObject, true);
			@object.transform.localScale = Vector3.one * 0.9f;
			lightCardButton = @object.GetComponent<LightCardButton>();
			lightCardButton.InitMonster(monsterID);
		}
		// Without the rare warning the table drops 22 units and the background loses 44 below, in
		// step with hiding the warning label.
		this.iconsTable.transform.localPosition -= new Vector3(0f, (float)((!this._data.hasRare) ? 22 : 0), 0f);
		// Icons sit five per row at 100 units, counting only rows past the first. For example, 7
		// monsters without a rare give 6/5*100 - 44 = 56, while 1 to 5 monsters without a rare
		// give -44 and shrink the background.
		int num = (this._data.monsterIdList.Count - 1) / 5 * 100 - ((!this._data.hasRare) ? 44 : 0);
		this.background.height += num;
		this.background.MarkAsChanged();
		// Each chain moves by half the change, so with 56 the top target rises 28 and the bottom
		// one falls 28.
		this.topChainTween.to += new Vector3(0f, (float)(num / 2), 0f);
		this.bottomChainTween.to += new Vector3(0f, (float)(-(float)(num / 2)), 0f);
		this.rareMessageLabel.gameObject.SetActive(this._data.hasRare);
		this.rareMessageLabel.text = LM.Text("DIALOG_SELL_WARNING", TranslationTable.MCSV);
		base.StartCoroutine(this.Reposition());
		this.cancelButton.isEnabled = false;
		this.confirmButton.isEnabled = false;
	}

	private IEnumerator Reposition()
	{
		yield return 0;
		this.iconsGrid.Reposition();
		yield return 0;
		this.iconsTable.Reposition();
		yield break;
	}

	public override void OnShowCompleted()
	{
		base.OnShowCompleted();
		this.cancelButton.isEnabled = true;
		this.confirmButton.isEnabled = true;
	}

	public override void Close()
	{
		base.Close();
		this.cancelButton.isEnabled = false;
		this.confirmButton.isEnabled = false;
	}

	public override void OnCloseCompleted()
	{
		base.OnCloseCompleted();
		// Returns the icons Init spawned to the pool. The count is read once before the loop, and
		// the first child is taken on every pass.
		int childCount = this.iconsGrid.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(this.iconsGrid.transform.GetChild(0).gameObject, ObjectType.dNewCardIcon, true);
		}
	}

	public void OnConfirmButtonClicked()
	{
		this.confirmButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();
		if (this._data != null && this._data.confirmCallback != null)
		{
			this._data.confirmCallback.SendCallback();
			this._data = null;
		}
	}

	public void OnCancelButtonClicked()
	{
		DialogManager.GetInstance().CloseDialog();
		// Unlike confirm, cancel leaves _data set after firing its callback.
		if (this._data != null && this._data.cancelCallback != null)
		{
			this._data.cancelCallback.SendCallback();
		}
	}
}
