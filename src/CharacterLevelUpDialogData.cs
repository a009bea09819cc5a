/// <summary>
/// Data for the level-up dialog; the constructor sets its type, and empty strings leave the
/// matching labels untouched.
/// </summary>
public class CharacterLevelUpDialogData : BaseDialogData
{
	public SimpleCallback confirmCallback;

	public SimpleCallback cancelCallback;

	public string title = string.Empty;

	public string message = string.Empty;

	public string confirmText = string.Empty;

	public CharacterLevelUpDialogData()
	{
		this.type = DialogType.CharacterLevelUpDialog;
	}
}
