/*
 * Holds the settings for an input dialog: title, message, input text, button labels and layout,
 * and the cancel and confirm callbacks.
 */
using Piece;
using UnityEngine;

public class SmallInputDialogData : BaseDialogData
{
    public SimpleCallback cancelCallback = null;
    public SimpleCallback confirmCallback = null;

    /// <summary>
    /// The default is two buttons, so callers wanting a single button must set OneButton.
    /// </summary>
    public DialogButtonType buttonType = DialogButtonType.TwoButtons;

    public string title = string.Empty;
    public string message = string.Empty;
    public string inputContent = string.Empty;
    public string cancelText = string.Empty;
    public string confirmText = string.Empty;

    public SmallInputDialogData()
    {
        // This tag identifies the data as belonging to SmallInputDialog.
        type = DialogType.SmallInputDialog;
    }
}
