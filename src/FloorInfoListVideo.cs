/*
 * Shows a video entry. Start fetches the thumbnail after a random pause of up to 0.3 s, which
 * spreads out requests from several items, and crops it to a 160x120 frame. A click plays a sound
 * and opens url when it is set.
 */
using System.Collections;
using UnityEngine;

public class FloorInfoListVideo : MonoBehaviour
{
	[Header("Components")]
	public UIWidget widget;

	public UITexture thumbnail;

	public UISprite play;

	public UILabel description;

	public BoxCollider box;

	[Header("Config")]
	public string url;

	public string thumbnailUrl;

	private IEnumerator Start()
	{
		if (!string.IsNullOrEmpty(thumbnailUrl))
		{
			yield return new WaitForSeconds(UnityEngine.Random.value * 0.3f);
			WWW www = new WWW(thumbnailUrl);
			yield return www;
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				Texture2D tex = www.textureNonReadable;
				thumbnail.mainTexture = tex;
				// This is the height at 160 wide. A 640x480 image gives 120 and is shown whole. A
				// 640x640 image gives 160, so num becomes 0.75 and the uv rect gets y 0.375 and
				// height 0.75.
				float num = 160f / (float)tex.width * (float)tex.height;
				if (num.CompareTo(120f) > 0)
				{
					num = Mathf.Clamp01(120f / num);
					thumbnail.uvRect = new Rect(0f, num / 2f, 1f, num);
				}
				else
				{
					thumbnail.uvRect = new Rect(0f, 0f, 1f, 1f);
				}
			}
		}
	}

	[ContextMenu("OnClick")]
	public void OnClick()
	{
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
}
