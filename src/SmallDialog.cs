/*
 * Shows a general message dialog with one or two buttons, optional countdowns that delay each
 * button, and flags that can keep the dialog or button alive after a click. Init configures
 * labels, alignment, button visibility and sprites from SmallDialogData. Update runs the
 * countdowns each frame and re-enables a button when its timer expires. Show defers the opening
 * tween until the background height is known, so the chain tweens can be placed at its edges.
 * Click handlers close the dialog and send callbacks according to the keep flags.
 */
using Piece;
using System.Collections;
using UnityEngine;

public class SmallDialogData : BaseDialogData
{
    /// <summary>
    /// Both countdowns are in seconds. Any value above zero greys out that button until Update
    /// counts it down.
    /// </summary>
    public int cancelCountDown = 0;
    public int confirmCountDown = 0;
    /// <summary>
    /// When this is set, neither button closes the dialog, regardless of the per-button keep flags
    /// below.
    /// </summary>
    public bool keepShowingDialog = false;
    public bool messageAlignLeft = false;
    public bool isCancelButtonLight = false;

    public SimpleCallback cancelCallback = null;
    public SimpleCallback confirmCallback = null;

    public bool cancelKeepShowingDialog = false;
    public bool confirmKeepShowingDialog = false;
    /// <summary>
    /// These keep flags leave the clicked button enabled and retain _data, so the same callback can
    /// fire again on the next click.
    /// </summary>
    public bool cancelKeepButton = false;
    public bool confirmKeepButton = false;

    public DialogButtonType buttonType = DialogButtonType.TwoButtons;

    public string title = string.Empty;
    public string message = string.Empty;
    /// <summary>
    /// This flag is forced true when buttonType is OneButton.
    /// </summary>
    public bool isConfirmButtonLight = true;
    public string cancelText = string.Empty;
    public string confirmText = string.Empty;
    /// <summary>
    /// Init does not read this flag.
    /// </summary>
    public bool closeByClickAnywhere = true;

    public SmallDialogData()
    {
        type = DialogType.SmallDialog;
    }
}

public class SmallDialog : BaseDialog
{
    public UILabel titleLabel = null;
    public UILabel messageLabel = null;

    public UILabel cancelLabel = null;
    public UILabel confirmLabel = null;

    public UIButton cancelButton = null;
    public UIButton confirmButton = null;

    public UISprite background = null;
    public TweenPosition chainTop = null;
    public TweenPosition chainBottom = null;

    /// <summary>
    /// The remaining countdown seconds for each button. Update decrements them while they are above
    /// zero.
    /// </summary>
    private float _cancelTimer = 0f;
    private float _confirmTimer = 0f;

    private SmallDialogData _data = null;

    /// <summary>
    /// These gate the click handlers, set the enabled state in OnShowCompleted, and set the
    /// isEnabled state when a countdown ends.
    /// </summary>
    public bool ableConfirm = true;
    public bool ableCancel = true;

    public SmallDialog()
    {

    }

    public override void Init(BaseDialogData data)
    {
        base.Init(data);

        _data = (SmallDialogData)data;

        // The timers start from the integer countdowns. A value of zero or less means Update never
        // touches that label.
        _cancelTimer = _data.cancelCountDown;
        _confirmTimer = _data.confirmCountDown;

        if (!string.IsNullOrEmpty(_data.title))
        {
            titleLabel.text = _data.title;
            titleLabel.gameObject.SetActive(true);
        }

        if (!string.IsNullOrEmpty(_data.message))
        {
            messageLabel.text = _data.message;

            // The alignment is reset to Center first, so a reused label does not keep Left from an
            // earlier message.
            messageLabel.alignment = NGUIText.Alignment.Center;
            if (_data.messageAlignLeft)
            {
                messageLabel.alignment = NGUIText.Alignment.Left;
            }

            messageLabel.gameObject.SetActive(true);
        }

        if (_data.cancelCountDown > 0)
        {
            // isEnabled is separate from the component's enabled flag, which Show/Close toggles.
            // Here it is turned off for the whole countdown.
            cancelButton.isEnabled = false;
        }

        if (_data.confirmCountDown > 0)
        {
            confirmButton.isEnabled = false;
        }

        // Both buttons are hidden first and then only those that buttonType needs are shown. Any
        // other buttonType value leaves both hidden.
        cancelButton.gameObject.SetActive(false);
        confirmButton.gameObject.SetActive(false);

        cancelLabel.text = _data.cancelText;
        confirmLabel.text = _data.confirmText;

        switch (_data.buttonType)
        {
            case DialogButtonType.OneButton:
                _data.isConfirmButtonLight = true;
                confirmButton.gameObject.SetActive(true);
            break;

            case DialogButtonType.TwoButtons:
                confirmButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
            break;
        }

        // Each normal sprite is picked from two fixed names by its light flag.
        cancelButton.normalSprite = _data.isCancelButtonLight ? "btn_s_n" : "btn_s_h";
        confirmButton.normalSprite = _data.isConfirmButtonLight ? "btn_s_n" : "btn_s_h";
    }

    public void Update()
    {
        // A cleared _data, after a click has consumed it, stops both countdowns.
        if (_data == null)
        {
            return;
        }

        if (_confirmTimer > 0f)
        {
            _confirmTimer -= Time.deltaTime;
            // For example, with a confirmCountDown of 3 and a 0.5s frame, the timer drops to 2.5
            // and CeilToInt shows "(3)". At 0.2 it shows "(1)", and once it reaches zero or below
            // the plain text returns.
            confirmLabel.text = _data.confirmText + " (" + Mathf.CeilToInt(_confirmTimer).ToString() + ")";

            if (_confirmTimer <= 0f)
            {
                confirmLabel.text = _data.confirmText;
                // This takes ableConfirm instead of true, so a button blocked by the caller stays
                // greyed out after the countdown.
                confirmButton.isEnabled = ableConfirm;
            }
        }

        if (_cancelTimer > 0f)
        {
            _cancelTimer -= Time.deltaTime;
            cancelLabel.text = _data.cancelText + " (" + Mathf.CeilToInt(_cancelTimer).ToString() + ")";

            if (_cancelTimer <= 0f)
            {
                cancelLabel.text = _data.cancelText;
                cancelButton.isEnabled = ableCancel;
            }
        }
    }

    public override void Show()
    {
        // This override does not call base.Show and runs its own coroutine instead.
        StartCoroutine(_Show());
    }

    IEnumerator _Show()
    {
        // Waiting one frame lets the background's height settle after Init has set the label text.
        yield return 0;

        // This is integer division. For example, a height of 308 gives an offset of 150, and 309
        // also gives 150.
        int offset = (background.height - 8) / 2;

        chainTop.to = new Vector3(chainTop.to.x, offset, chainTop.to.z);
        chainBottom.to = new Vector3(chainBottom.to.x, -offset, chainBottom.to.z);

        // Another frame passes before the show tween plays, so the new chain targets are in place.
        yield return 0;

        if (showTweenPlayer != null)
        {
            showTweenPlayer.Play(true);
        }
    }

    public override void OnShowCompleted()
    {
        base.OnShowCompleted();

        // These flags come from ableCancel/ableConfirm, so a caller-disabled button stays off
        // after the show animation.
        cancelButton.enabled = ableCancel;
        confirmButton.enabled = ableConfirm;
    }

    public override void Close()
    {
        base.Close();

        cancelButton.enabled = false;
        confirmButton.enabled = false;
    }

    public void OnConfirmButtonClicked()
    {
        if (ableConfirm)
        {
            // A null _data is treated as "no keep flags", so the button is disabled and the dialog
            // closes.
            if (_data == null || !_data.confirmKeepButton)
            {
                confirmButton.enabled = false;
            }

            // The dialog closes only when neither keepShowingDialog nor confirmKeepShowingDialog
            // is set.
            if (_data == null || !_data.keepShowingDialog)
            {
                if (_data == null || !_data.confirmKeepShowingDialog)
                {
                    DialogManager.GetInstance().CloseDialog();
                }
            }

            if (_data != null)
            {
                if (_data.confirmCallback != null)
                {
                    _data.confirmCallback.SendCallback();
                    // With confirmKeepButton set, _data survives, so later clicks send the
                    // callback again and Update keeps running.
                    if (_data == null || !_data.confirmKeepButton)
                    {
                        _data = null;
                    }
                }
            }
        }
    }

    public void OnCancelButtonClicked()
    {
        if (ableCancel)
        {
            // This mirrors the confirm handler, using cancelKeepButton and cancelKeepShowingDialog
            // instead.
            if (_data == null || !_data.cancelKeepButton)
            {
                cancelButton.enabled = false;
            }

            if (_data == null || !_data.keepShowingDialog)
            {
                if (_data == null || !_data.cancelKeepShowingDialog)
                {
                    DialogManager.GetInstance().CloseDialog();
                }
            }
            
            if (_data != null)
            {
                if (_data.cancelCallback != null)
                {
                    _data.cancelCallback.SendCallback();
                    // _data is retained only when cancelKeepButton is set. Otherwise it is cleared
                    // after the callback.
                    if (_data == null || !_data.cancelKeepButton)
                    {
                        _data = null;
                    }
                }
            }
        }
    }
}
