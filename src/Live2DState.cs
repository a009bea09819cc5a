/// <summary>
/// State enum whose only value is CommonPage.
/// </summary>
public enum Live2DState
{
	CommonPage,
}
