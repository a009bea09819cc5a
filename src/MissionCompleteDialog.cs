/*
 * Carries a mission-complete dialog's texts and callbacks, and shows them in a dialog. Init fills
 * the title and both messages only when they are non-empty, sets the cancel label to the localized
 * OK text, plays the completion sound and records the time. Both buttons stay disabled from Show
 * until OnShowCompleted. Confirm only fires its callback and leaves the dialog open. Cancel closes
 * the dialog and then fires its own callback.
 */
using UnityEngine;

#region DATA

public class MissionCompleteDialogData : BaseDialogData
{
    public string title = string.Empty;
    public string message = string.Empty;
    public string message2 = string.Empty;
    public string confirmText = string.Empty;
    public SimpleCallback confirmCallback;
    public SimpleCallback cancelCallback;

    public MissionCompleteDialogData()
    {
        this.type = DialogType.MissionCompleteDialog;
    }
}

#endregion

public class MissionCompleteDialog : BaseDialog
{
    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel messageLabel2;
    public UILabel confirmLabel;
    public UILabel cancelLabel;
    public UIButton confirmButton;
    public UIButton cancelButton;

    private MissionCompleteDialogData _data;
    private float _animationTimer;

    /// <summary>
    /// Labels for empty texts are not activated here, so they keep whatever active state they
    /// already had.
    /// </summary>
    public override void Init(BaseDialogData data)
    {
        base.Init(data);
        this._data = (MissionCompleteDialogData)data;
        if (!string.IsNullOrEmpty(this._data.title))
        {
            titleLabel.text = this._data.title;
            titleLabel.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(this._data.message))
        {
            messageLabel.text = this._data.message;
            messageLabel.gameObject.SetActive(true);
        }

        if (!string.IsNullOrEmpty(this._data.message2))
        {
            messageLabel2.text = this._data.message2;
            messageLabel2.gameObject.SetActive(true);
        }

        this.confirmLabel.text = this._data.confirmText;
        this.cancelLabel.text = LM.Text("LABEL_OK");
        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.missionCompleteEffect);
        _animationTimer = Time.timeSinceLevelLoad;
    }

    #region Animation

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
    #endregion

    #region Input

    public void OnConfirmButtonClicked()
    {
        if (this._data != null && this._data.confirmCallback != null)
        {
            this._data.confirmCallback.SendCallback();
        }
    }

    public void OnCancelButtonClicked()
    {
        // Clicks within 2 seconds of Init are ignored.
        if (Time.timeSinceLevelLoad - _animationTimer >= 2f) 
        {
            if(this._data != null)
            {
                DialogManager.GetInstance().CloseDialog();
                if (this._data.cancelCallback != null)
                {
                    this._data.cancelCallback.SendCallback();
                }
                // Clearing the data makes any later cancel or confirm click do nothing.
                this._data = null;
            }
        }
    }

    #endregion
}
