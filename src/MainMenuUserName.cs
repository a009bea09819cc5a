/*
 * Wires two labels so that a click on either briefly shows the user id. SetLabel adds colliders
 * and click triggers, shows the display name and hides the status. OnClick puts the uid in the
 * status label, swaps their alpha at once and schedules FadeToName a second later, which tweens
 * back over 0.5 s. FadeToStatus tweens the other way with the status message. Both fade methods
 * cancel a pending FadeToName and stop this object's coroutines before starting their tween.
 */
using UnityEngine;

public class MainMenuUserName : MonoBehaviour
{
	public UILabel name;

	public UILabel status;

	public BoxCollider box;

	public bool isReady;

	public void SetLabel(UILabel name, UILabel status)
	{
		// If either label is null, nothing is wired and the earlier fields stay.
		isReady = name != null && status != null;
		if (isReady)
		{
			this.name = name;
			this.status = status;
			// The labels need a collider and a UIEventTrigger to receive clicks; the colliders
			// resize with the text.
			NGUITools.AddMissingComponent<BoxCollider>(name.gameObject);
			NGUITools.AddMissingComponent<BoxCollider>(status.gameObject);
			NGUITools.AddMissingComponent<UIEventTrigger>(name.gameObject);
			NGUITools.AddMissingComponent<UIEventTrigger>(status.gameObject);
			name.autoResizeBoxCollider = true;
			status.autoResizeBoxCollider = true;
			name.alpha = 1f;
			status.alpha = 0f;
			name.text = YPData.userData.displayName;
			status.text = YPData.userData.statusMessage;
			EventDelegate.Add(name.GetComponent<UIEventTrigger>().onClick, OnClick);
			EventDelegate.Add(status.GetComponent<UIEventTrigger>().onClick, OnClick);
			// Text is processed first so the updated colliders match its new size.
			name.ProcessText();
			status.ProcessText();
			NGUITools.UpdateWidgetCollider(name.gameObject);
			NGUITools.UpdateWidgetCollider(status.gameObject);
		}
	}

	[ContextMenu("OnClick")]
	public void OnClick()
	{
		status.text = "UID:" + YPData.userData.uid;
		// Alphas swap only when the name is fully visible; during a fade they are left as they
		// are.
		if (name.alpha.CompareTo(1f) >= 0)
		{
			name.alpha = 0f;
			status.alpha = 1f;
		}
		// Further clicks within that second do not push the fade back.
		if (!IsInvoking("FadeToName"))
		{
			Invoke("FadeToName", 1f);
		}
	}

	[ContextMenu("FadeToName")]
	public void FadeToName()
	{
		CancelInvoke("FadeToName");
		name.text = YPData.userData.displayName;
		EasyCoroutine.StopAllCoroutine(base.gameObject, false, false);
		// The starting percent is name's current alpha, and the tween sets name.alpha to the
		// percentage, so a fade begun at 0.4 does not jump back to 0.
		EasyTimer.External(base.gameObject, false).SetDuration(0.5f).SetPercent(Mathf.InverseLerp(0f, 1f, name.alpha))
			.SetOnProcess(delegate(EasyTimer caller)
			{
				name.alpha = Mathf.Lerp(0f, 1f, caller.percentage);
				status.alpha = Mathf.Lerp(1f, 0f, caller.percentage);
			})
			.Call();
	}

	[ContextMenu("FadeToStatus")]
	public void FadeToStatus()
	{
		CancelInvoke("FadeToName");
		status.text = YPData.userData.statusMessage;
		// An empty status message leaves both labels unchanged.
		if (!string.IsNullOrEmpty(status.text))
		{
			EasyCoroutine.StopAllCoroutine(base.gameObject, false, false);
			EasyTimer.External(base.gameObject, false).SetDuration(0.5f).SetPercent(Mathf.InverseLerp(0f, 1f, status.alpha))
				.SetOnProcess(delegate(EasyTimer caller)
				{
					name.alpha = Mathf.Lerp(1f, 0f, caller.percentage);
					status.alpha = Mathf.Lerp(0f, 1f, caller.percentage);
				})
				.Call();
		}
	}
}
