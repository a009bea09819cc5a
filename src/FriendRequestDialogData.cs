/// <summary>
/// Data for the friend request dialog: card drives the level, cooldown and icons, the strings fill
/// labels, and each callback fires after its button closes the dialog.
/// </summary>
public class FriendRequestDialogData : BaseDialogData
{
	public Card card;

	public SimpleCallback requestCallback;

	public SimpleCallback cancelCallback;

	public string title = string.Empty;

	public string name = string.Empty;

	public string level = string.Empty;

	public string status = string.Empty;

	public string login = string.Empty;

	public string requestText = string.Empty;

	public string cancelText = string.Empty;

	public FriendRequestDialogData()
	{
		this.type = DialogType.FriendRequestDialog;
	}
}
