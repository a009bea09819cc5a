// No push service on this platform: the registration is only logged.
using UnityEngine;

public class PushNotificationController
{
	private static PushNotificationController _instance;

	private bool _isTried;

	public static PushNotificationController GetInstance()
	{
		if (_instance == null)
			_instance = new PushNotificationController();
		return _instance;
	}

	public void TryInit()
	{
		if (_isTried)
			return;
		_isTried = true;
		Debug.Log("PushNotificationController: no push service on this platform");
	}
}
