/// <summary>
/// Carries the total step count that the download dialog divides by.
/// </summary>
public class DownloadDialogData : BaseDialogData
{
	public int totalProgress;

	public DownloadDialogData()
	{
		this.type = DialogType.DownloadDialog;
	}
}
