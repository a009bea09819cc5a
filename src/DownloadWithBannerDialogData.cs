/// <summary>
/// Holds the total step count and whether to run the banner coroutines, which is on by default.
/// </summary>
public class DownloadWithBannerDialogData : BaseDialogData
{
	public int totalProgress;

	public bool useBanner = true;

	public DownloadWithBannerDialogData()
	{
		this.type = DialogType.DownloadWithBannerDialog;
	}
}
