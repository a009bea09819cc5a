/*
 * Keeps one scene-wide instance that slides a friend-request holder out of view and opens the
 * friend request dialog with the received friend data. Awake records the holder's resting
 * position; ResetPosition uses it as the In target and offsets it downward by outDistance for Out.
 */
using UnityEngine;

public class FriendRequestManager : MonoBehaviour
{
	private static FriendRequestManager _instance;

	public Transform holder;
	public float outDistance = 1500f;

	private Vector3 _inPosition;

	public static FriendRequestManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		// The first instance to wake keeps the slot; later ones still record their own position.
		if (_instance == null)
		{
			_instance = this;
		}
		_inPosition = holder.localPosition;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void ReceiveFriendData(string name, string lv, string status, int lastLogin, Card card, bool needToSave)
	{
		string uid = YPData.curFriendData.friendId;
		if (needToSave)
		{
			YPData.userData.lastFriendId = uid;
		}
		MenuController menu = MenuSceneSingleton<MenuController>.GetInstance();
		bool isAfterBattle = menu != null && menu.battleResultController != null && menu.battleResultController.isActiveAndEnabled;
		ResetPosition(InOrOut.Out);
		DialogManager.GetInstance().CustomFriendRequestDialog(name, lv, status, lastLogin.ToString(), card, uid, isAfterBattle);
	}

	public void ResetPosition(InOrOut inOrOut)
	{
		Vector3 pos = inOrOut == InOrOut.In ? _inPosition : _inPosition + new Vector3(0f, -outDistance, 0f);
		TweenPosition.Begin(holder.gameObject, AnimationTime.MenuTransitionMoveOut, pos);
	}
}
