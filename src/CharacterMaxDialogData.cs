/// <summary>
/// Data for the max-level dialog; targetCard is the card the share handler passes on, and the
/// constructor sets the type.
/// </summary>
public class CharacterMaxDialogData : BaseDialogData
{
	public SimpleCallback confirmCallback;

	public Card targetCard;

	public string title = string.Empty;

	public string message = string.Empty;

	public string confirmText = string.Empty;

	public CharacterMaxDialogData()
	{
		this.type = DialogType.CharacterMaxDialog;
	}
}
