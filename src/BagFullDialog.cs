/// <summary>
/// Dialog that shows a current and a maximum space count and offers two buttons. One button closes
/// it and fires the data's confirmCallback. The other closes it and opens the add-inventory-slot
/// dialog with confirmAddCallback. Init fills every label from LM.Text results and the data, then
/// disables both buttons. OnShowCompleted enables them and Close disables them again, so clicks
/// during the show and close animations are ignored.
/// </summary>
public class BagFullDialog : BaseDialog
{
	public UILabel titleLabel;

	public UISprite iconSprite;

	public UILabel currentSpaceLabel;

	public UILabel maxSpaceLabel;

	public UILabel messageLabel;

	public UIButton bagButton;

	public UILabel bagButtonLabel;

	public UIButton confirmButton;

	public UILabel confirmButtonLabel;

	private BagFullDialogData _data;

	public override void Init(BaseDialogData data)
	{
		base.Init(data);
		this._data = (BagFullDialogData)data;
		this.titleLabel.text = LM.Text("ERROR_NOCOST", TranslationTable.MCSV);
		this.messageLabel.text = LM.Text("ERROR_NOSPACE_EXTEND", TranslationTable.MCSV);
		this.currentSpaceLabel.text = this._data.currentSpace.ToString();
		// The max label carries its own slash, so with currentSpace 48 and maxSpace 50 the two
		// labels read "48" and "/50".
		this.maxSpaceLabel.text = "/" + this._data.maxSpace.ToString();
		this.bagButtonLabel.text = LM.Text("LABEL_TOINVENTORY", TranslationTable.MCSV);
		this.confirmButtonLabel.text = LM.Text("LABEL_PLUSINVENTORYSLOT", TranslationTable.MCSV);
		this.bagButton.isEnabled = false;
		this.confirmButton.isEnabled = false;
	}

	public override void OnShowCompleted()
	{
		base.OnShowCompleted();
		this.bagButton.isEnabled = true;
		this.confirmButton.isEnabled = true;
	}

	public override void Close()
	{
		base.Close();
		this.bagButton.isEnabled = false;
		this.confirmButton.isEnabled = false;
	}

	public void OnBagButtonClicked()
	{
		this.bagButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();
		if (this._data != null && this._data.confirmCallback != null)
		{
			this._data.confirmCallback.SendCallback();
		}
	}

	public void OnConfirmButtonClicked()
	{
		this.confirmButton.enabled = false;
		DialogManager.GetInstance().CloseDialog();
		DialogManager.GetInstance().ShowAddInventorySlotDialog(null, this._data.confirmAddCallback, this._data.confirmAddCallback);
	}
}
