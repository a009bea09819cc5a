/*
 * Shows the Live2D-item reward popup. Init fills whichever labels have text and plays the item-bag
 * sound. The confirm button is disabled during the show animation. Confirming closes the dialog,
 * plays a Live2D expression chosen from the reward view, and sends the caller's callback.
 */
using Piece;
using UnityEngine;

public class RewardL2DItemDialogData : BaseDialogData
{
    public SimpleCallback confirmCallback = null;

    public string title = string.Empty;
    public string message = string.Empty;
    public string confirmText = string.Empty;

    public RewardL2DItemDialogData()
    {
        // This type tag binds the data to RewardL2DItemDialog.
        type = DialogType.RewardL2DItemDialog;
    }
}

public class RewardL2DItemDialog : BaseDialog
{
    public UILabel titleLabel = null;
    public UILabel messageLabel = null;

    public UIButton confirmButton = null;

    private RewardL2DItemDialogData _data = null;

    public RewardL2DItemDialog()
    {

    }

    public override void Init(BaseDialogData data)
    {
        base.Init(data);

        // This is an explicit cast, so a mismatched data type throws InvalidCastException.
        _data = (RewardL2DItemDialogData)data;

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

        BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.rewardItemBagffect);
    }

    public override void Show()
    {
        base.Show();

        // Re-enabled in OnShowCompleted, so a tap cannot land during the show tween.
        confirmButton.enabled = false;
    }

    public override void OnShowCompleted()
    {
        base.OnShowCompleted();

        confirmButton.enabled = true;
    }

    public void OnConfirmButtonClicked()
    {
        confirmButton.enabled = false;

        DialogManager.GetInstance().CloseDialog();

        // Only Live2DManager is required here. If RewardManager is null the condition below is
        // false, so ecstatic/Yellow plays. That differs from the dialogs that skip the expression
        // entirely when RewardManager is missing.
        if (Live2DManager.GetInstance() != null)
        {
            // For example, a non-null RewardManager on BonusPage gives happy/Pink, and any other
            // view gives ecstatic/Yellow.
            if (RewardManager.GetInstance() != null
                && RewardManager.GetInstance().currentView == RewardView.BonusPage)
            {
                Live2DManager.GetInstance().PlayL2DExpression("happy", L2DExpressionColor.Pink);
            }
            else
            {
                Live2DManager.GetInstance().PlayL2DExpression("ecstatic", L2DExpressionColor.Yellow);
            }
        }

        if (_data != null)
        {
            if (_data.confirmCallback != null)
            {
                _data.confirmCallback.SendCallback();
                // _data is released after the callback has been sent.
                _data = null;
            }
        }
    }
}
