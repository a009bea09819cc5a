/*
 * Slides the bottom menu widget vertically by a visibility rate, and shows or hides the bottom
 * decoration panel either at once or with a fade.
 */
using UnityEngine;

public class BottomMenuController : MonoBehaviour {

    public UIWidget widget;
    public ParticleSystem particleSys;
    public GameObject bottomDeco;
    public UISprite bottomDecoForDialog;
    public UISprite[] extraMaskForDialog;

	private float _initYPos
	{
		get { return 0; }
	}
	
	private float _hiddenYPos
	{
		get { return -200; }
	}
	
	public void SetPosition(float rate)
	{
		// Rate is clamped to 0..1 and inverted, so 1 puts the widget at y 0, 0 puts it at y -200,
		// and 0.5 gives -100.
		widget.transform.localPosition = new Vector3(widget.transform.localPosition.x, Mathf.Lerp(_initYPos, _hiddenYPos, 1 - Mathf.Clamp01(rate)));
	}
	
	public void ShowBottomDeco(bool isShow, bool animated = true)
	{
		UIPanel deco = bottomDeco.GetComponent<UIPanel>();
		if( isShow )
		{
			// A call that asks for the state the panel is already in does nothing, so no fade
			// restarts.
			if( bottomDeco.activeSelf == false )
			{
				bottomDeco.SetActive(true);
				if( animated )
				{
					AnimationHelper.FadeUIPanel(deco, 0.0f, 1.0f, AnimationTime.MenuTransitionFadeIn, 0, EaseType.Default);
				}
				else
				{
					deco.alpha = 1.0f;
				}
			}
		}
		else
		{
			if( bottomDeco.activeSelf == true )
			{
				if( animated )
				{
					// Deactivation waits for the fade-out callback, so the panel stays visible
					// while it fades.
					AnimationHelper.FadeUIPanel(deco, 1.0f, 0.0f, AnimationTime.MenuTransitionFadeOut, 0, EaseType.Default, new SimpleCallback(() =>
					{
						bottomDeco.SetActive(false);
					}));
				}
				else
				{
					deco.alpha = 0;
					bottomDeco.SetActive(false);
				}
			}
		}
	}
}
