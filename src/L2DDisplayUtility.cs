// Where the Live2D page puts its panes, as parts of the page's height.
public class L2DDisplayUtility
{
	private static L2DDisplayUtility _instance;

	// The text board of the tutorial: its place below the page's centre, a quarter of the height, which is also a
	// quarter of the height above the bottom edge.
	public float topCommonPaneFromBottom = 0.25f;

	public static L2DDisplayUtility GetInstance()
	{
		if (_instance == null)
		{
			_instance = new L2DDisplayUtility();
		}
		return _instance;
	}
}
