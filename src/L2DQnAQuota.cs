/*
 * Rotates the sprite between 0° and -90° around z over 0.2 seconds, driven by the SubQOpen and
 * SubQClose messages its question sends.
 */
using UnityEngine;

[RequireComponent( typeof( UISprite ))]
public class L2DQnAQuota : MonoBehaviour
{
	public UISprite sprite;
	public bool isOpened;

	public void SubQOpen()
	{
		this.QuotaEffect(true);
	}

	public void SubQClose()
	{
		this.QuotaEffect(false);
	}

	public void QuotaEffect(bool open)
	{
		if (open != this.isOpened)
		{
			this.isOpened = open;
			this.sprite = GetComponent<UISprite>();
			// The timer starts from the current angle's fraction of the way. When opening with cur
			// -45 (DeltaAngle maps 315 to -45), per is 0.5, so a reversal part-way through
			// continues smoothly.
			var from = (this.isOpened) ? 0 : -90;
			var to = (this.isOpened) ? -90 : 0;
			var cur = Mathf.DeltaAngle(0f, this.sprite.transform.localRotation.eulerAngles.z);
			var per = Mathf.InverseLerp(from, to, cur);
			var vFrom = new Vector3(0f, 0f, from);
			var vTo = new Vector3(0f, 0f, to);
			var timer = EasyTimer.External(this.gameObject, false)
				.SetDuration(0.2f)
				.SetPercent(per)
				.SetOnProcess((caller) => {
					this.sprite.transform.localRotation = Quaternion.Slerp(Quaternion.Euler(vFrom), Quaternion.Euler(vTo), caller.percentage);
				});
			timer.Call();
		}
	}
}
