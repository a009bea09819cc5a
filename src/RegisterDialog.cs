/*
 * Shows a registration confirmation with the player name and chosen monster, using a dialog data
 * type that sets DialogType.RegisterDialog.
 */
using UnityEngine;

public class RegisterDialogData : SmallDialogData
{
    public int monsterId;
    public string playerName = string.Empty;

    public RegisterDialogData()
    {
        type = DialogType.RegisterDialog;
    }
}

public class RegisterDialog : SmallDialog
{
    public UILabel line1;
    public UILabel line2;
    public UILabel line3;
    public override void Init(BaseDialogData data)
    {
        base.Init(data);

        RegisterDialogData _data = (RegisterDialogData)data;
        messageLabel.gameObject.SetActive(false);
        // The player name and the monster's localized name are each placed between NGUI color tags
        // after their localized label.
        line2.text = LM.Text("LABEL_MY_NAME") + "[38A1DB]" + _data.playerName + "[38A1DB]";
        line3.text = LM.Text("LABEL_HERO") + "[38A1DB]" + LM.Text("MonsterName_" + _data.monsterId) + "[38A1DB]";
        line1.gameObject.SetActive(true);
        line2.gameObject.SetActive(true);
        line3.gameObject.SetActive(true);

        // The cancel button's click sound is set to SFXUI.Click.
        MHPlaySound mhPlaySound = cancelButton.GetComponent<MHPlaySound>();
        mhPlaySound.sfxId = SFXUI.Click;
    }
}
