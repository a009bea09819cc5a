/// <summary>
/// Declares seven members numbered zero to six in order, ending with None.
/// </summary>
public enum Resolution
{
	W3H4, W9H16, W2H3, W10H16, W3H5, W16H9, None,
}
