/// <summary>
/// Carries the dialog type, which each subclass constructor sets, plus a type detail.
/// </summary>
public class BaseDialogData
{
	public DialogType type;

	public DialogTypeDetail typeDetail;
}
