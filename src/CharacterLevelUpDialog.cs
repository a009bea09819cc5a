/*
 * Level-up notice whose title, message and confirm text come from the data only when they are
 * non-empty. The cancel label always takes the LM.Text "LABEL_OK" result. Init plays the level-up
 * sound and stamps the time. Both buttons stay disabled from Show until OnShowCompleted, and
 * confirm fires its callback without closing the dialog.
 */
using UnityEngine;

public class CharacterLevelUpDialog : BaseDialog
{
	public UILabel titleLabel;

	public UILabel messageLabel;

	public UILabel confirmLabel;

	public UILabel cancelLabel;

	public UIButton confirmButton;

	public UIButton cancelButton;

	private CharacterLevelUpDialogData _data;

	private float _animationTimer;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (CharacterLevelUpDialogData)data;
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
		if (!string.IsNullOrEmpty(this._data.confirmText))
		{
			this.confirmLabel.text = this._data.confirmText;
		}
		this.cancelLabel.text = LM.Text("LABEL_OK", TranslationTable.MCSV);
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.characterLevelUpEffect);
		this._animationTimer = Time.timeSinceLevelLoad;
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
		if (this._data != null && this._data.confirmCallback != null)
		{
			this._data.confirmCallback.SendCallback();
		}
	}

	public void OnCancelButtonClicked()
	{
		// Ignores clicks within 2 seconds of Init. Clearing _data afterward turns every later
		// click into a no-op, so the cancel callback fires at most once.
		if (Time.timeSinceLevelLoad - this._animationTimer >= 2f && this._data != null)
		{
			DialogManager.GetInstance().CloseDialog();
			if (this._data.cancelCallback != null)
			{
				this._data.cancelCallback.SendCallback();
			}
			this._data = null;
		}
	}
}
