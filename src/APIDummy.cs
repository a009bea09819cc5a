// Local follow-ups of server calls: what the client shows or does once the server has answered.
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

	// The friend request from the result screen / profile: success or fail callback once the server answers.
	public void SendFriendRequest(string uid, string targetUid, SimpleCallback successCallback, SimpleCallback failCallback)
	{
		APICallHelper.FriendRequestSend(targetUid, delegate(ReturnJSONData.UserSyncData rtnData) {
			if (successCallback != null)
				successCallback.SendCallback();
		}, delegate(ReturnJSONData.BaseData rtnData) {
			if (failCallback != null)
				failCallback.SendCallback();
			// A refusal of the server ends here; a lost connection goes on to the retry dialog.
			return rtnData != null;
		});
	}

	// After the server refilled the stamina (user data already updated): tells the player, then goes on.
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

	// Logs the stone count the battle starts with.
	public static void ShowStoneCount()
	{
		Watchdog.Log("<color=#8181FEff>Stone: " + YPData.userData.stone + "</color>");
	}
}
