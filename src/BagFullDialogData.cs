// The "bag full" dialog (BagFullDialog): the card count against the bag size, a way to the inventory and one to a bigger bag.
public class BagFullDialogData : BaseDialogData
{
	public BagFullDialogData()
	{
		type = DialogType.BagFullDialog;
	}
	public int currentSpace;

	public int maxSpace;

	public SimpleCallback confirmCallback;

	public SimpleCallback confirmAddCallback;
}
