/*
 * Shows a dialog with two function buttons and a cancel button. Init fills the texts and button
 * sprites and sizes the background for an optional icon. The overridden Show waits one frame,
 * resets the chain tween targets from the background height, then waits another frame before
 * playing the show tween. Buttons are disabled from Init until OnShowCompleted and again on Close.
 * Each click closes the dialog before running its callback.
 */
using System.Collections;
using UnityEngine;

public class ThreeButtonDialogData : BaseDialogData
{
	public bool isFunction2ButtonLight = false;
	public bool isCancelButtonLight = false;

	public SimpleCallback function1Callback;
	public SimpleCallback function2Callback;
	public SimpleCallback cancelCallback;

	public string title = string.Empty;
	public string message = string.Empty;
	public string iconName = string.Empty;
	/// <summary>
	/// The first function button defaults to the light style; the other two default to the darker
	/// style.
	/// </summary>
	public bool isFunction1ButtonLight = true;
	public string function1Text = string.Empty;
	public string function2Text = string.Empty;
	public string cancelText = string.Empty;

	public ThreeButtonDialogData()
	{
		type = DialogType.ThreeButtonDialog;
	}
}

public class ThreeButtonDialog : BaseDialog
{
	public UILabel title;
	public UILabel message;
	public UISprite icon;
	public UIButton function1;
	public UIButton function2;
	public UIButton cancel;
	public UILabel function1Label;
	public UILabel function2Label;
	public UILabel cancelLabel;
	public UISprite background;
	public TweenPosition chainTop;
	public TweenPosition chainBottom;

	private ThreeButtonDialogData _data;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);

		_data = (ThreeButtonDialogData)data;

		if (string.IsNullOrEmpty(_data.title) == false)
		{
			title.text = _data.title;
			title.gameObject.SetActive(true);
		}

		if (string.IsNullOrEmpty(_data.message) == false)
		{
			message.text = _data.message;
			message.gameObject.SetActive(true);
		}

		// An icon makes the panel taller: height 478 with chains at ±235, against 358 and ±175
		// without an icon.
		if (string.IsNullOrEmpty(_data.iconName) == false)
		{
			background.height = 478;
			chainTop.to = GameTools.V3(chainTop.to.x, 235, chainTop.to.z);
			chainBottom.to = GameTools.V3(chainBottom.to.x, -235, chainBottom.to.z);
			icon.spriteName = _data.iconName;
			icon.gameObject.SetActive(true);
		}
		else
		{
			background.height = 358;
			chainTop.to = GameTools.V3(chainTop.to.x, 175, chainTop.to.z);
			chainBottom.to = GameTools.V3(chainBottom.to.x, -175, chainBottom.to.z);
			icon.gameObject.SetActive(false);
		}

		cancel.enabled = false;
		function1.enabled = false;
		function2.enabled = false;

		cancelLabel.text = _data.cancelText;
		function1Label.text = _data.function1Text;
		function2Label.text = _data.function2Text;

		// A light button uses "btn_s_n", and any other button uses "btn_s_h".
		cancel.normalSprite = _data.isCancelButtonLight ? "btn_s_n" : "btn_s_h";
		function1.normalSprite = _data.isFunction1ButtonLight ? "btn_s_n" : "btn_s_h";
		function2.normalSprite = _data.isFunction2ButtonLight ? "btn_s_n" : "btn_s_h";
	}

	/// <summary>
	/// base.Show is not called here; the show tween is played directly from _Show.
	/// </summary>
	override public void Show()
	{
		StartCoroutine(_Show());
	}

	private IEnumerator _Show()
	{
		yield return 0;

		// The offset follows the height set in Init: (478 - 8) / 2 = 235 and (358 - 8) / 2 = 175.
		var offset = (background.height - 8) / 2;
		chainTop.to = new Vector3(chainTop.to.x, offset, chainTop.to.z);
		chainBottom.to = new Vector3(chainBottom.to.x, -offset, chainBottom.to.z);

		yield return 0;

		// With no show tween player, the dialog shows without animation.
		if (showTweenPlayer != null)
		{
			showTweenPlayer.Play(true);
		}
	}

	override public void OnShowCompleted()
	{
		base.OnShowCompleted();

		cancel.enabled = true;
		function1.enabled = true;
		function2.enabled = true;
	}

	override public void Close()
	{
		base.Close();

		cancel.enabled = false;
		function1.enabled = false;
		function2.enabled = false;
	}

	public void OnFunctionBtn1Clicked()
	{
		// _data is kept after a click, so the dialog still holds all three callbacks after it
		// closes.
		DialogManager.GetInstance().CloseDialog();

		if (_data != null)
		{
			if (_data.function1Callback != null)
			{
				_data.function1Callback.SendCallback();
			}
		}
	}

	public void OnFunctionBtn2Clicked()
	{
		DialogManager.GetInstance().CloseDialog();

		if (_data != null)
		{
			if (_data.function2Callback != null)
			{
				_data.function2Callback.SendCallback();
			}
		}
	}

	public void OnCancelBtnClicked()
	{
		DialogManager.GetInstance().CloseDialog();

		if (_data != null)
		{
			if (_data.cancelCallback != null)
			{
				_data.cancelCallback.SendCallback();
			}
		}
	}
}
