// Remote (push) notifications: there is no push service on this platform, so the registration is only tried once and logged.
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

	// Asks once (after the first level up) for permission and a device token.
	public void TryInit()
	{
		if (_isTried)
			return;
		_isTried = true;
		Debug.Log("PushNotificationController: no push service on this platform");
	}
}
