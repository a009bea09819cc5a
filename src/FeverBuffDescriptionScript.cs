/*
 * Shows the fever skill's description while its NGUI button is held. A press fills in the
 * localized text and fades the widget in from 0 over 0.2 seconds. Releasing it, or a new round
 * starting, fades it out and then deactivates it. _Stop destroys any running tween before each new
 * fade, so two fades never fight over the alpha.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class FeverBuffDescriptionScript : MonoBehaviour
{
    public UIWidget widgetDescription;
    public UILabel textDescription;

    private GoTween _alphaTween;

    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // no text in the source: the key follows the other skills'
            textDescription.text = LM.Text("FeverSkillDescription_" + BaseSingleton<TeamController>.GetInstance().feverSkillId, TranslationTable.MCSV);
            _Stop();
            DescriptionAlpha = 0f;
            widgetDescription.gameObject.SetActive(true);
            _alphaTween = Go.to(this, 0.2f, new GoTweenConfig().floatProp("DescriptionAlpha", 1f).setEaseType(GoEase.CubicOut));
        }
        else
        {
            HideDescription(true);
        }
    }

    public void HideDescription(bool isAnimate)
    {
        _Stop();
        // Hides at once when no animation is wanted or the widget is already inactive, since there
        // is nothing to fade.
        if (!isAnimate || !widgetDescription.gameObject.activeSelf)
        {
            widgetDescription.gameObject.SetActive(false);
            return;
        }
        _alphaTween = Go.to(this, 0.2f, new GoTweenConfig().floatProp("DescriptionAlpha", 0f).setEaseType(GoEase.CubicIn));
        _alphaTween.setOnCompleteHandler(c =>
        {
            widgetDescription.gameObject.SetActive(false);
        });
    }

    public void OnStartRound()
    {
        HideDescription(true);
    }

    private void _Stop()
    {
        if (_alphaTween != null)
        {
            _alphaTween.destroy();
            _alphaTween = null;
        }
    }

    //Tween Property//
    public float DescriptionAlpha
    {
        // Go tweens animate this property by its name, DescriptionAlpha, so renaming it breaks
        // both fades.
        get { return widgetDescription.alpha; }
        set { widgetDescription.alpha = value; }
    }
}
