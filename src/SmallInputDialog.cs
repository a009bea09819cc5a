/*
 * Runs a text-input dialog. Init fills the labels and input from SmallInputDialogData, focuses the
 * input and opens the touch keyboard. Update slides the dialog up once the keyboard appears and
 * keeps the confirm button disabled while the input is empty. Confirming passes the typed text to
 * the confirm callback as its string parameter.
 */
using UnityEngine;

public class SmallInputDialog : BaseDialog
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UIInput input;
	public UILabel cancelLabel;
	public UILabel confirmLabel;
	public UIButton cancelButton;
	public UIButton confirmButton;

	private SmallInputDialogData _data;

	private bool _isKeyboard = false;
	private bool _isConfirmable = true;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);

		_data = (SmallInputDialogData)data;

		// The message label is shown only when the message has text; otherwise it keeps its prefab
		// state.
		if (string.IsNullOrEmpty(_data.message) == false)
		{
			messageLabel.text = _data.message;
			messageLabel.gameObject.SetActive(true);
		}

		if (string.IsNullOrEmpty(_data.inputContent) == false)
		{
			input.value = _data.inputContent;
		}

		titleLabel.text = _data.title;
		cancelLabel.text = _data.cancelText;
		confirmLabel.text = _data.confirmText;
		
		// Only the buttons for the chosen type are activated; other button types leave the prefab
		// state unchanged.
		switch (_data.buttonType)
		{
			case DialogButtonType.OneButton :
				confirmButton.gameObject.SetActive(true);
				break;
			
			case DialogButtonType.TwoButtons :
				confirmButton.gameObject.SetActive(true);
				cancelButton.gameObject.SetActive(true);
				break;
		}

		input.isSelected = true;

		TouchScreenKeyboard.Open(string.Empty);
	}

	public void Update()
	{
		// _isKeyboard makes the slide happen only once. The target y is the world height at 75% of
		// the viewport, with x and z unchanged.
		if (!_isKeyboard && TouchScreenKeyboard.visible)
		{
			var position = transform.position;
			position.y = Camera.main.ViewportToWorldPoint(new Vector3(0, 0.75f, 0)).y;

			Go.to(transform, 0.5f, new GoTweenConfig().position(position).setEaseType(GoEaseType.BackOut));

			_isKeyboard = true;
		}

		// _isConfirmable records the last state applied, so isEnabled is written only when the
		// input moves between empty and non-empty.
		if (_isConfirmable && input.value == string.Empty)
		{
			_isConfirmable = false;
			confirmButton.isEnabled = false;
		}
		else if (_isConfirmable == false && input.value != string.Empty)
		{
			_isConfirmable = true;
			confirmButton.isEnabled = true;
		}
	}

	public void OnConfirmButtonClicked()
	{
		// The dialog closes before the callback runs, and _data is cleared only when a callback
		// was present.
		confirmButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();

		if (_data != null)
		{
			if (_data.confirmCallback != null)
			{
				_data.confirmCallback.CallbackDataString.SetParm(input.value);
				_data.confirmCallback.SendCallback();

				_data = null;
			}
		}
	}

	public void OnCancelButtonClicked()
	{
		cancelButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();

		if (_data != null)
		{
			if (_data.cancelCallback != null)
			{
				_data.cancelCallback.SendCallback();

				_data = null;
			}
		}
	}
}
