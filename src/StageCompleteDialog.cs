/*
 * Shows the stage-complete dialog. Init fills the optional title, message and confirm labels, sets
 * the cancel label to localized "LABEL_OK", plays a sound and records the time. Both buttons stay
 * disabled from Show until the show animation completes. Cancel is ignored for two seconds after
 * Init.
 */
using UnityEngine;

public class StageCompleteDialogData : BaseDialogData
{
	public SimpleCallback confirmCallback;
	public SimpleCallback cancelCallback;

	public string title = string.Empty;
	public string message = string.Empty;
	public string confirmText = string.Empty;

	public StageCompleteDialogData()
	{
		// The type tag is fixed here, so each instance is marked as a stage-complete dialog.
		type = DialogType.StageCompleteDialog;
	}
}

public class StageCompleteDialog : BaseDialog
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel confirmLabel;
	public UILabel cancelLabel;
	public UIButton confirmButton;
	public UIButton cancelButton;

	private StageCompleteDialogData _data = null;
	private float _animationTimer = 0.0f;


	public override void Init(BaseDialogData data)
	{
		base.Init(data);

		_data = (StageCompleteDialogData)data;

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
		cancelLabel.text = LM.Text("LABEL_OK",TranslationTable.MCSV);
		
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.stageCompleteEffect);
		
		_animationTimer = Time.timeSinceLevelLoad;
	}

	override public void Show()
	{
		base.Show();
		
		confirmButton.enabled = false;
		cancelButton.enabled = false;
	}
	
	override public void OnShowCompleted()
	{
		base.OnShowCompleted();

		confirmButton.enabled = true;
		cancelButton.enabled = true;
	}
	
	/// <summary>
	/// Confirm neither closes the dialog nor clears _data, so each click runs the confirm callback
	/// again.
	/// </summary>
	public void OnConfirmButtonClicked()
	{
		if (_data != null)
		{
			if (_data.confirmCallback != null)
			{
				_data.confirmCallback.SendCallback();
			}
		}
	}

	public void OnCancelButtonClicked()
	{
		// Clicks are ignored until two seconds after Init. With Init at t = 5, a click at 6.5 is
		// ignored and a click at 7 is handled.
		if ((Time.timeSinceLevelLoad - _animationTimer) < 2.0f)
		{
			return;
		}
		
		if (_data != null)
		{
			DialogManager.GetInstance().CloseDialog();
			
			if (_data.cancelCallback != null)
			{
				_data.cancelCallback.SendCallback();
			}
			// Clearing _data makes further cancel clicks do nothing.
			_data = null;
		}
	}
}
