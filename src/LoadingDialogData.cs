/// <summary>
/// Title and message for a loading dialog; the constructor sets its type.
/// </summary>
public class LoadingDialogData : BaseDialogData
{
	public string title = string.Empty;

	public string message = string.Empty;

	public LoadingDialogData()
	{
		this.type = DialogType.LoadingDialog;
	}
}
