/*
 * Provides a dialog whose close handler asks DialogManager to close it.
 */
using Piece;

public class SettingsDialog : BaseDialog
{
    public SettingsDialog()
    {

    }

    public void OnCloseButtonClicked()
    {
        DialogManager.GetInstance().CloseDialog();
    }
    
}
