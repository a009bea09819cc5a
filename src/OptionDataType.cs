/// <summary>
/// Option data kinds; NULL is listed last, so its value is three.
/// </summary>
public enum OptionDataType
{
	Special, Reward, IAPProduct, NULL,
}
