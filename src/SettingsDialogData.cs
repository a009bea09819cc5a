// The settings dialog (SettingsDialog) takes no data.
public class SettingsDialogData : BaseDialogData
{
	public SettingsDialogData()
	{
		type = DialogType.SettingsDialog;
	}
}
