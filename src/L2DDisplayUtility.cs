/// <summary>
/// Lazily created shared instance holding one layout value, a pane offset defaulting to 0.25.
/// </summary>
public class L2DDisplayUtility
{
	private static L2DDisplayUtility _instance;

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
