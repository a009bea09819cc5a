/*
 * Shows the stage-unlock dialog. Init fills the optional title, message and confirm labels, plays
 * a sound and records the time. The confirm button is disabled from Show until the show animation
 * completes.
 */
using UnityEngine;

public class StageUnlockDialogData : BaseDialogData
{
	public SimpleCallback confirmCallback;
	public SimpleCallback cancelCallback;

	public string title = string.Empty;
	public string message = string.Empty;
	public string confirmText = string.Empty;

	public StageUnlockDialogData()
	{
		// The type tag is fixed here, so each instance is marked as a stage-unlock dialog.
		type = DialogType.StageUnlockDialog;
	}
}

public class StageUnlockDialog : BaseDialog
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel confirmLabel;
	public UIButton confirmButton;

	private StageUnlockDialogData _data = null;
	private float _animationTimer = 0.0f;


	public override void Init(BaseDialogData data)
	{
		base.Init(data);

		_data = (StageUnlockDialogData)data;

		if (string.IsNullOrEmpty(_data.title) == false)
		{
			titleLabel.text = _data.title;
			titleLabel.gameObject.SetActive(true);
		}

		if (string.IsNullOrEmpty(_data.message) == false)
		{
			messageLabel.text = _data.message;
			messageLabel.gameObject.SetActive(true);
		}
		
		if (string.IsNullOrEmpty(_data.confirmText) == false)
		{
			confirmLabel.text = _data.confirmText;
		}

		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.stageUnlockEffect);

		_animationTimer = Time.timeSinceLevelLoad;
	}

	override public void Show()
	{
		base.Show();

		confirmButton.enabled = false;
	}

	override public void OnShowCompleted()
	{
		base.OnShowCompleted();

		confirmButton.enabled = true;
	}

	public void OnConfirmButtonClicked()
	{
		// The dialog closes before the callback runs, and _data is cleared only when a confirm
		// callback exists.
		confirmButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();

		if (_data != null)
		{
			if (_data.confirmCallback != null)
			{
				_data.confirmCallback.SendCallback();

				_data = null;
			}
		}
	}

	public void OnCancelButtonClicked()
	{
		// Cancel is ignored for two seconds after Init. After that, it closes the dialog only when
		// a cancel callback exists; otherwise the dialog stays open.
		if ((Time.timeSinceLevelLoad - _animationTimer) < 2.0f)
		{
			return;
		}

		if (_data != null)
		{
			if (_data.cancelCallback != null)
			{
				DialogManager.GetInstance().CloseDialog();

				_data.cancelCallback.SendCallback();
				_data = null;
			}
		}
	}
}
