/// <summary>
/// Full-bag dialog data: current and maximum space, and two confirm callbacks.
/// </summary>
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
