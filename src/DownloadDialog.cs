/// <summary>
/// Progress dialog whose currentProgress setter refreshes a count label and a bar on every
/// assignment. Init sets totalProgress before zeroing currentProgress, since the refresh divides by
/// the total. With a total of 50, the dialog starts at "0/50" with an empty bar.
/// </summary>
public class DownloadDialog : BaseDialog
{
	public UILabel titleLabel;

	public UILabel messageLabel;

	public UILabel progressLabel;

	public UIProgressBar progressBar;

	private int _currentProgress;

	private DownloadDialogData _data;

	public int totalProgress
	{
		get;
		set;
	}

	public int currentProgress
	{
		get
		{
			return this._currentProgress;
		}
		set
		{
			this._currentProgress = value;
			this.UpdateProgress();
		}
	}

	private void UpdateProgress()
	{
		this.progressLabel.text = this._currentProgress + "/" + this.totalProgress;
		this.progressBar.value = (float)this._currentProgress / (float)this.totalProgress;
	}

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (DownloadDialogData)data;
		this.titleLabel.text = LM.Text("DIALOG_DL_ING", TranslationTable.MCSV);
		this.totalProgress = this._data.totalProgress;
		this.currentProgress = 0;
	}
}
