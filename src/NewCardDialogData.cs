/*
 * Holds the texts, card number, reward card, item and frame lists and the confirm callback for a
 * new-card dialog, and tags the data as DialogType.NewCardDialogSP.
 */
using System.Collections.Generic;
using UnityEngine;

#region DATA
public class NewCardDialogData : BaseDialogData
{
    public string title = string.Empty;
    public string message = string.Empty;
    public string confirmText = string.Empty;
    public int monNo;
    public List<CardButton> rewardCardList;
    public List<UserItem> l2dItems;
    public List<GameObject> backFrameList;
    public SimpleCallback confirmCallback;

    public NewCardDialogData()
    {
        this.type = DialogType.NewCardDialogSP;
    }
}

#endregion
