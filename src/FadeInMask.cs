/*
 * Fades the attached Image to zero alpha over 0.75 seconds, ignoring time scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInMask : MonoBehaviour 
{
	Image image;

	// Use this for initialization
	void Start () 
	{
		image = GetComponent<Image>();
		image.CrossFadeAlpha(0, 0.75f, true);
	}
	
}
