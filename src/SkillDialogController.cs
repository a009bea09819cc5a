/*
 * One sliding panel shows three kinds of content: a card's skills as text, a finite-wheel event's
 * lock notice, item requirement or remaining time, and an editor for the player's name or status
 * message. Each public Show method builds a title and body and hands them to _Show, which fills
 * the labels, shows the input field and OK button only for editing, and slides the panel in
 * through Move. Awake must run first, because it records the on-screen position that Move tweens
 * to and from. The editors send the trimmed input to the server, and only a successful reply
 * refreshes the profile and slides the panel out.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SkillDialogController : MenuSceneSingleton<SkillDialogController>
{
	public Transform holder;
	public UILabel titleLabel;
	public UILabel contentLabel;
	public GameObject inputHolder;
	public UIInput input;
	public SimpleButton confirmButton;
	public SimpleButton closeButton;
	public float outDistance = 1200f;

	public bool isSlow;

	private Vector3 _inPosition;

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		// With the default outDistance of 1200, a holder at (0,0,0) is parked at (0,-1200,0).
		_inPosition = holder.localPosition;
		holder.localPosition = _inPosition + new Vector3(0f, -outDistance, 0f);
	}

	void Start()
	{
		// Closing only slides the panel out and runs no confirm callback, so an edit in progress
		// is dropped.
		closeButton.Init(GameTools.CreateCallback(() => Move(InOrOut.Out)), LM.Text("LABEL_CLOSE", TranslationTable.MCSV));
	}

	void OnDestroy()
	{
		// The shared instance is cleared only if this object owns it, so destroying a second copy
		// leaves the first registered.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void ShowSkill(Card card)
	{
		StringBuilder sb = new StringBuilder();
		if (card.leaderSkill != null)
		{
			sb.AppendLine(LM.Text("LABEL_LEADERSKILL", TranslationTable.MCSV) + ": " + card.leaderSkill.name).AppendLine(card.leaderSkill.description).AppendLine();
		}
		for (int i = 0; i < card.activeSkillList.Count; i++)
		{
			sb.AppendLine(card.activeSkillList[i].name + "  CD: " + card.activeSkillCoolDownString(i)).AppendLine(card.ActiveSkillDescription(i)).AppendLine();
		}
		if (card.eliminateSkill != null)
		{
			sb.AppendLine(card.eliminateSkill.name).AppendLine(card.eliminateSkill.description);
		}
		// TrimEnd drops the trailing blank lines left by the last AppendLine; a null confirm hides
		// the input and OK button.
		_Show(LM.Text("LABEL_SKILLINFO", TranslationTable.MCSV), sb.ToString().TrimEnd(), null);
	}

	// mode 1: the event is still locked
	public void ShowFiniteCycle(ZoneLevelData data, int mode)
	{
		string text;
		// Mode 1 wins over everything else; otherwise the text depends on whether the first floor
		// asks for an item.
		if (mode == 1)
		{
			text = LM.Text("LABEL_FINITEWHEEL_LOCKED", TranslationTable.MCSV);
		}
		else if (data.floorList[0].floorItemRequest == null)
		{
			text = ServerTime.TimeStampToRemainTime(data.endDate);
		}
		else
		{
			FloorData.FloorItemRequest request = data.floorList[0].floorItemRequest;
			// If the player has none of the item, owned is null and the owned count is shown as 0.
			UserItem owned = YPData.userData.itemData.GetUserItemFromId(request.itemId);
			text = string.Format(LM.Text("LABEL_FINITEWHEEL_ITEM", TranslationTable.MCSV), request.itemQty, YPData.itemData.GetItemFromId(request.itemId).name)
				+ "\n" + LM.Text("LABEL_OWNED", TranslationTable.MCSV) + ": " + (owned != null ? owned.count : 0)
				+ "\n" + ServerTime.TimeStampToRemainTime(data.endDate);
		}
		_Show(data.zoneLevelName, text, null);
	}

	public void ShowChangeName()
	{
		// The input starts with the current name, so confirming without edits sends it again.
		input.value = YPData.userData.displayName;
		_Show(LM.Text("LABEL_CHANGE_NAME", TranslationTable.MCSV), string.Empty, GameTools.CreateCallback(delegate
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("name", input.value.Trim());
			API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserChangeName, param, delegate(ReturnJSONData.UserSyncData rtnData)
			{
				// The returned user data is applied before the profile refresh reads it; the panel
				// slides out only from this success callback.
				APIReturnProcessHelper.UserExtendData(rtnData.user);
				_OnUserTextChanged();
			}, null);
		}));
	}

	public void ShowChangeStatus()
	{
		input.value = YPData.userData.statusMessage;
		_Show(LM.Text("LABEL_CHANGE_STATUS", TranslationTable.MCSV), string.Empty, GameTools.CreateCallback(delegate
		{
			APICallHelper.ChangeCaption(input.value.Trim(), delegate(ReturnJSONData.UserSyncData rtnData)
			{
				_OnUserTextChanged();
			});
		}));
	}

	void _OnUserTextChanged()
	{
		MenuSceneSingleton<UserProfolioController>.GetInstance().UpdateUsernameAndStatus();
		Move(InOrOut.Out);
	}

	void _Show(string title, string text, SimpleCallback confirm)
	{
		titleLabel.text = title;
		contentLabel.text = text;
		inputHolder.SetActive(confirm != null);
		confirmButton.gameObject.SetActive(confirm != null);
		if (confirm != null)
		{
			confirmButton.Init(confirm, LM.Text("LABEL_OK", TranslationTable.MCSV));
		}
		Move(InOrOut.In);
	}

	public void Move(InOrOut inOrOut)
	{
		// Only a move in sets isSlow, and the same flag picks both the target position and the
		// tween duration.
		isSlow = inOrOut == InOrOut.In;
		Vector3 pos = isSlow ? _inPosition : _inPosition + new Vector3(0f, -outDistance, 0f);
		TweenPosition.Begin(holder.gameObject, isSlow ? AnimationTime.MenuTransitionMoveIn : AnimationTime.MenuTransitionMoveOut, pos);
	}
}
