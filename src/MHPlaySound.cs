using UnityEngine;

// Plays a UI sound when its button is clicked (NGUI sends OnClick); a Custom trigger leaves the sound to the code.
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
