/*
 * Plays its configured UI sound on a click, but only when the trigger is OnClick and the component
 * is enabled.
 */
using UnityEngine;

public class MHPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, Custom }

	public SFXUI sfxId = SFXUI.Click;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (trigger == Trigger.OnClick && enabled)
			AudioManager.GetInstance().PlaySfx(sfxId);
	}
}
