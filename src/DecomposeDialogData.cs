using System.Collections.Generic;

/// <summary>
/// Data for the sell dialog: monsterIdList sets the icon count and the message, fromCoins and
/// toCoins the coin line, and hasRare the warning.
/// </summary>
public class DecomposeDialogData : BaseDialogData
{
	public int fromCoins;

	public int toCoins;

	public bool hasRare;

	public List<int> monsterIdList;

	public SimpleCallback cancelCallback;

	public SimpleCallback confirmCallback;

	public string title = string.Empty;

	public string message = string.Empty;

	public DecomposeDialogData()
	{
		this.type = DialogType.DecomposeDialog;
	}
}
