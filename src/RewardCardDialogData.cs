/*
 * Carries reward cards, lucky draw options and confirm and skip callbacks; its constructor sets
 * DialogType.NewCardDialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardCardDialogData: BaseDialogData {

    public List<Card> rewardCardList;
    public bool isLuckyDraw;
    public LuckyDrawType drawType;
    public SimpleCallback confirmCallback;
    public SimpleCallback skipCallBack;

    public RewardCardDialogData() {
        type = DialogType.NewCardDialog;
    }
}
