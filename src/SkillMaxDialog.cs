/*
 * Shows a skill-max popup that can either confirm or share the card it refers to. Init fills the
 * labels that have text and plays the skill-max sound. Show locks both buttons and OnShowCompleted
 * unlocks them. Both click handlers close the dialog and send the confirm callback. Sharing first
 * passes targetCard to ShareManager.
 */
using Piece;
using UnityEngine;

public class SkillMaxDialogData : BaseDialogData
{
    public SimpleCallback confirmCallback = null;

    /// <summary>
    /// The card handed to ShareManager when the share button is clicked.
    /// </summary>
    public Card targetCard = null;

    public string title = string.Empty;
    public string message = string.Empty;
    public string confirmText = string.Empty;

    public SkillMaxDialogData()
    {
        // This type tag binds the data to SkillMaxDialog.
        type = DialogType.SkillMaxDialog;
    }
}

public class SkillMaxDialog : BaseDialog
{
    public UILabel titleLabel = null;
    public UILabel messageLabel = null;

    public UIButton confirmButton = null;
    public UIButton cancelButton = null;

    private SkillMaxDialogData _data = null;

    public SkillMaxDialog()
    {

    }

    public override void Init(BaseDialogData data)
    {
        base.Init(data);

        // The cast throws if the data is not a SkillMaxDialogData.
        _data = (SkillMaxDialogData)data;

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

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.skillMaxEffect);
    }

    public override void Show()
    {
        base.Show();

        // Both buttons stay off until OnShowCompleted, so neither can be used during the show
        // tween.
        confirmButton.enabled = false;
        cancelButton.enabled = false;
    }

    public override void OnShowCompleted()
    {
        base.OnShowCompleted();

        confirmButton.enabled = true;
        cancelButton.enabled = true;
    }

    public void OnConfirmButtonClicked()
    {
        cancelButton.enabled = false;

        DialogManager.GetInstance().CloseDialog();

        if (_data != null)
        {
            if (_data.confirmCallback != null)
            {
                // _data is cleared only on this inner path, after a callback has been sent.
                _data.confirmCallback.SendCallback();
                _data = null;
            }
        }
    }

    public void OnShareButtonClicked()
    {
        confirmButton.enabled = false;

        DialogManager.GetInstance().CloseDialog();

        if (_data != null)
        {
            // The share is requested before the callback, using FacebookSDK as the location.
            ShareManager.GetInstance().ShareCard(_data.targetCard, ShareLocation.FacebookSDK);

            if (_data.confirmCallback != null)
            {
                _data.confirmCallback.SendCallback();
            }
            // Here _data is cleared whether or not a callback existed.
            _data = null;
        }
    }
}
