/*
 * Dialog for a card at max level with a share button and an OK button, both disabled from Show
 * until OnShowCompleted. Each handler closes the dialog first and then fires confirmCallback. The
 * share path also passes targetCard to ShareManager with the FacebookSDK location. Clearing _data
 * after the callback stops a second click from repeating it.
 */
using UnityEngine;

public class CharacterMaxDialog : BaseDialog
{
	public UILabel titleLabel;

	public UILabel messageLabel;

	public UIButton confirmButton;

	public UIButton cancelButton;

	public UILabel confirmBtn;

	public UILabel cancelLabel;

	private CharacterMaxDialogData _data;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (CharacterMaxDialogData)data;
		// Title and message labels are set and shown only for non-empty strings.
		if (!string.IsNullOrEmpty(this._data.title))
		{
			this.titleLabel.text = this._data.title;
			this.titleLabel.gameObject.SetActive(true);
		}
		if (!string.IsNullOrEmpty(this._data.message))
		{
			this.messageLabel.text = this._data.message;
			this.messageLabel.gameObject.SetActive(true);
		}
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.lvMaxEffect);
		this.confirmBtn.text = LM.Text("LABEL_SHARE", TranslationTable.MCSV);
		this.cancelLabel.text = LM.Text("LABEL_OK", TranslationTable.MCSV);
	}

	public override void Show()
	{
		base.Show();
		this.confirmButton.enabled = false;
		this.cancelButton.enabled = false;
	}

	public override void OnShowCompleted()
	{
		base.OnShowCompleted();
		this.confirmButton.enabled = true;
		this.cancelButton.enabled = true;
	}

	public void OnConfirmButtonClicked()
	{
		this.cancelButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();
		if (this._data != null && this._data.confirmCallback != null)
		{
			this._data.confirmCallback.SendCallback();
			this._data = null;
		}
	}

	public void OnShareButtonClicked()
	{
		this.confirmBtn.enabled = false;
		DialogManager.GetInstance().CloseDialog();
		if (this._data != null)
		{
			// Sharing happens even when no confirmCallback is set; only a null _data skips it.
			ShareManager.GetInstance().ShareCard(this._data.targetCard, ShareLocation.FacebookSDK);
			if (this._data.confirmCallback != null)
			{
				this._data.confirmCallback.SendCallback();
			}
			this._data = null;
		}
	}
}
