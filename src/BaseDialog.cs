/*
 * Base for the dialogs that DialogManager drives. Init copies the manager panel's sorting order
 * onto a "Clip" child if one exists, Show plays the optional tween forward, and OnShowCompleted
 * reports back to the manager, so subclasses that override it must call base.
 */
using UnityEngine;

public class BaseDialog : MonoBehaviour
{
	public DialogType type;

	public UIPlayTween showTweenPlayer;

	public virtual void Init(BaseDialogData data)
	{
		Transform transform = base.transform.FindChild("Clip");
		if (transform != null)
		{
			transform.GetComponent<UIPanel>().sortingOrder = DialogManager.GetInstance().panel.sortingOrder;
		}
	}

	public virtual void Show()
	{
		if (this.showTweenPlayer != null)
		{
			this.showTweenPlayer.Play(true);
		}
	}

	public virtual void OnShowCompleted()
	{
		DialogManager.GetInstance().OnShowCompleted();
	}

	public virtual void Close()
	{
	}

	public virtual void OnCloseCompleted()
	{
	}
}
