/// <summary>
/// Dialog data whose constructor tags it as the settings dialog type.
/// </summary>
public class SettingsDialogData : BaseDialogData
{
	public SettingsDialogData()
	{
		type = DialogType.SettingsDialog;
	}
}
