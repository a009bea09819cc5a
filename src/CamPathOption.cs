/// <summary>
/// One camera path step: the stages to match and the seconds to wait before it.
/// </summary>
public class CamPathOption
{
	public string fromStage;
	public string toStage;
	public float delay;
}
