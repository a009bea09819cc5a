/*
 * Shows the present reward popup with optional title and message and its own sound effect.
 * Confirmation is locked until the show animation completes. Confirming closes the dialog and
 * fires the callback, with no Live2D expression.
 */
using Piece;
using UnityEngine;

public class RewardPresentDialogData : BaseDialogData
{
    public SimpleCallback confirmCallback = null;

    public string title = string.Empty;
    public string message = string.Empty;
    public string confirmText = string.Empty;

    public RewardPresentDialogData()
    {
        // This tag maps the data to RewardPresentDialog.
        type = DialogType.RewardPresentDialog;
    }
}

public class RewardPresentDialog : BaseDialog
{
    public UILabel titleLabel = null;
    public UILabel messageLabel = null;

    public UIButton confirmButton = null;

    private RewardPresentDialogData _data = null;

    public RewardPresentDialog()
    {

    }

    public override void Init(BaseDialogData data)
    {
        base.Init(data);
        
        // The cast throws when the data is of any other dialog type.
        _data = (RewardPresentDialogData)data;

        // Empty strings leave the labels in their prefab state.
        if (!string.IsNullOrEmpty(_data.title))
        {
            titleLabel.text = _data.title;
            titleLabel.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(_data.message))
        {
            messageLabel.text = _data.message;
            messageLabel.gameObject.SetActive(true);
        }

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.rewardMItemEffect);
    }

    public override void Show()
    {
        base.Show();

        // Disabled until OnShowCompleted so the opening tween cannot be interrupted by a click.
        confirmButton.enabled = false;
    }

    public override void OnShowCompleted()
    {
        base.OnShowCompleted();

        confirmButton.enabled = true;
    }

    public void OnConfirmButtonClicked()
    {
        // Switching the button off first blocks a double click while the close is in progress.
        confirmButton.enabled = false;

        DialogManager.GetInstance().CloseDialog();

        if (_data != null)
        {
            if (_data.confirmCallback != null)
            {
                // The callback runs after the close request, and clearing _data then stops any
                // repeat.
                _data.confirmCallback.SendCallback();
                _data = null;
            }
        }
    }
}
