// One camera path to play between two stage positions (the codes in the clip names), after delay seconds.
public class CamPathOption
{
	public string fromStage;
	public string toStage;
	public float delay;
}
