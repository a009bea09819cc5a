/// <summary>
/// Lists nine named colors, with Original as the zero default.
/// </summary>
public enum L2DExpressionColor
{
	Original, White, Pink, Yellow, DarkRed, Green, Blue, Orange, PurpleGrey,
}
