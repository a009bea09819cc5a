/*
 * Extends UILabel: the text is set from a translation key at start, the color can follow a shared
 * tween between two colors, and the alpha can follow a shared fade value.
 */
using UnityEngine;
public class MHLabel : UILabel
{
	[HideInInspector]
	[SerializeField] private bool _isTween;
	public bool isFade;
	public string keyID;

	public bool isRevertWhenDisable = true;
	public Color from = Color.white;
	public Color to = Color.red;

	public void Start() {
		if (!string.IsNullOrEmpty(keyID) && LanguageManager.GetInstance() != null) {
			text = LM.Text(keyID, TranslationTable.MCSV);
		}
		base.Start();
	}

	public void Update() {
		base.Update();

		if (isTween) {
			color = Color.Lerp(from, to, AnimationHelper.globalTweenValue);
		}

		if (isFade) {
			alpha = AnimationHelper.globalAlpha;
		}
	}

	public bool isTween {
		get { return _isTween; }
		set {
			_isTween = value;
			// When tweening stops or the label is disabled, the color resets to from if
			// isRevertWhenDisable is set.
			if (isRevertWhenDisable && !_isTween)
			{
				color = from;
			}
		}
	}

	public void OnDisable()
	{
		if (isRevertWhenDisable)
		{
			color = from;
		}
	}
}
