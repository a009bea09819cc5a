/// <summary>
/// Thin singleton wrapper that sends a friend request through APICallHelper and turns success or
/// failure into SimpleCallbacks. It also has two static helpers. RestoreStamina shows the reward
/// dialog when a title is given and otherwise the restore confirmation with the flag inverted.
/// ShowStoneCount logs the user's stone count in colored rich text.
/// </summary>
public class APIDummy
{
	private static APIDummy _instance;

	public static APIDummy GetInstance()
	{
		if (_instance == null)
		{
			_instance = new APIDummy();
		}
		return _instance;
	}

	public void SendFriendRequest(string uid, string targetUid, SimpleCallback successCallback, SimpleCallback failCallback)
	{
		APICallHelper.FriendRequestSend(targetUid, delegate(ReturnJSONData.UserSyncData rtnData) {
			if (successCallback != null)
				successCallback.SendCallback();
		}, delegate(ReturnJSONData.BaseData rtnData) {
			if (failCallback != null)
				failCallback.SendCallback();
			return rtnData != null;
		});
	}

	public static void RestoreStamina(bool isRestored, string title, string message, SimpleCallback callback)
	{
		if (title != null)
		{
			DialogManager.GetInstance().ShowRewardStaminaDialog(title, message, callback);
		}
		else
		{
			DialogManager.GetInstance().ConfirmRestoreStamina(!isRestored, callback);
		}
	}

	public static void ShowStoneCount()
	{
		Watchdog.Log("<color=#8181FEff>Stone: " + YPData.userData.stone + "</color>");
	}
}
