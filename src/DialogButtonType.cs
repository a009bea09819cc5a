/// <summary>
/// An unset field of this type reads OneButton, the zero value.
/// </summary>
public enum DialogButtonType
{
	OneButton, TwoButtons,
}
