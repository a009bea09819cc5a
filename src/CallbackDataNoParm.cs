/// <summary>
/// Holds an Action and runs it each time SendCallback is called.
/// </summary>
public class CallbackDataNoParm
{
	private System.Action _action;

	public CallbackDataNoParm(System.Action action)
	{
		_action = action;
	}

	public void SendCallback()
	{
		_action();
	}
}
