/*
 * Shows a one- or two-button dialog with an optional icon sprite and reward name, resizing the
 * panel to fit. Init picks the icon's height, the panel's height and the top/bottom tween targets
 * from which of icon and rewardName are present, then shows the buttons that buttonType asks for.
 * The buttons are disabled from Init until OnShowCompleted, and again on Close. Each click closes
 * the dialog and sends its callback.
 */
using Piece;
using UnityEngine;

public class SmallIconDialogData : BaseDialogData
{
    public SimpleCallback cancelCallback = null;
    public SimpleCallback confirmCallback = null;

    public DialogButtonType buttonType = DialogButtonType.TwoButtons;

    public string title = string.Empty;
    /// <summary>
    /// This is a sprite name. When it is empty, the icon is collapsed to zero height and hidden.
    /// </summary>
    public string icon = string.Empty;
    public string rewardName = string.Empty;
    public string message = string.Empty;
    public string cancelText = string.Empty;
    public string confirmText = string.Empty;

    public SmallIconDialogData()
    {
        // This tag maps the data to SmallIconDialog.
        type = DialogType.SmallIconDialog;
    }
}

public class SmallIconDialog : BaseDialog
{
    public UILabel titleLabel = null;

    public UISprite iconSprite = null;
    public UILabel rewardNameLabel = null;

    public UILabel messageLabel = null;

    public UILabel cancelLabel = null;
    public UILabel confirmLabel = null;

    public UIButton cancelButton = null;
    public UIButton confirmButton = null;

    public UISprite mainDialog = null;
    public TweenPosition topPos = null;
    public TweenPosition downPos = null;

    private SmallIconDialogData _data = null;

    public SmallIconDialog()
    {

    }

    public override void Init(BaseDialogData data)
    {
        base.Init(data);

        // The cast throws if the data is not a SmallIconDialogData.
        _data = (SmallIconDialogData)data;

        if (!string.IsNullOrEmpty(_data.title))
        {
            titleLabel.text = _data.title;
            titleLabel.gameObject.SetActive(true);
        }

        if (!string.IsNullOrEmpty(_data.icon))
        {
            iconSprite.spriteName = _data.icon;
            // The height is set explicitly because the empty-icon branch sets it to 0, so a reused
            // sprite would otherwise keep that value.
            iconSprite.height = 124;
            iconSprite.gameObject.SetActive(true);
        }
        else
        {
            iconSprite.height = 0;
            iconSprite.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(_data.message))
        {
            messageLabel.text = _data.message;
            messageLabel.gameObject.SetActive(true);
        }

        // There are three layouts. With both rewardName and an icon, the height is 478 and the
        // targets are ±235. With a rewardName but no icon, or with no rewardName, the height is
        // 408 and the targets are ±200.
        if (!string.IsNullOrEmpty(_data.rewardName))
        {
            if (string.IsNullOrEmpty(_data.icon))
            {
                mainDialog.height = 408;
                topPos.to = GameTools.V3(topPos.to.x, 200f, topPos.to.z);
                downPos.to = GameTools.V3(downPos.to.x, -200f, downPos.to.z);
                rewardNameLabel.text = _data.rewardName;
                rewardNameLabel.gameObject.SetActive(true);
            }
            else
            {                
                // The extra 70 in height is split as 35 above and 35 below, so the tween targets
                // move from ±200 to ±235.
                mainDialog.height = 478;
                topPos.to = GameTools.V3(topPos.to.x, 235f, topPos.to.z);
                downPos.to = GameTools.V3(downPos.to.x, -235f, downPos.to.z);
                rewardNameLabel.text = _data.rewardName;
                rewardNameLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            mainDialog.height = 408;
            topPos.to = GameTools.V3(topPos.to.x, 200f, topPos.to.z);
            downPos.to = GameTools.V3(downPos.to.x, -200f, downPos.to.z);
            // With no reward name, the label is hidden even if an icon is shown.
            rewardNameLabel.gameObject.SetActive(false);
        }

        // Both buttons stay disabled from Init until OnShowCompleted turns them on.
        cancelButton.enabled = false;
        confirmButton.enabled = false;

        // Both are hidden here, and buttonType then shows the ones needed. Any other value leaves
        // both hidden.
        cancelButton.gameObject.SetActive(false);
        confirmButton.gameObject.SetActive(false);

        cancelLabel.text = _data.cancelText;
        confirmLabel.text = _data.confirmText;

        switch (_data.buttonType)
        {
            case DialogButtonType.OneButton:
                confirmButton.gameObject.SetActive(true);
            break;

            case DialogButtonType.TwoButtons:
                confirmButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
            break;
        }
    }

    public override void OnShowCompleted()
    {
        base.OnShowCompleted();

        cancelButton.enabled = true;
        confirmButton.enabled = true;
    }

    public override void Close()
    {
        base.Close();

        // Disabling both buttons on Close blocks clicks while the dialog animates out.
        cancelButton.enabled = false;
        confirmButton.enabled = false;
    }

    public void OnConfirmButtonClicked()
    {
        confirmButton.enabled = false;

        DialogManager.GetInstance().CloseDialog();

        if (_data != null)
        {
            if (_data.confirmCallback != null)
            {
                // The callback is sent after the close request, then _data is cleared.
                _data.confirmCallback.SendCallback();
                _data = null;
            }
        }
    }

    public void OnCancelButtonClicked()
    {
        // Each click handler disables only its own button before closing.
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
