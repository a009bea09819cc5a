/*
 * Fades a UIWidget in or out by tweening its alpha through the Alpha property, which the tween
 * looks up by name.
 */
using UnityEngine;

public class ChangeAlpha : MonoBehaviour
{
    private UIWidget uiWidget;

    #region Unity lifecycle

    void Awake()
    {
        uiWidget = GetComponent<UIWidget>();
    }

    public float Alpha
    {
        get { return uiWidget.alpha; }
        set { uiWidget.alpha = value; }
    }

    #endregion

    #region Tweening

    public void FadeIn()
    {
        // Starts from zero so the fade-in always covers the full range.
        Alpha = 0;

        Go.to(this, 0.5f, new GoTweenConfig().floatProp("Alpha", 1f).setEaseType(GoEaseType.CubicOut));
    }

    public void FadeOut()
    {
        Go.to(this, 0.5f, new GoTweenConfig().floatProp("Alpha", 0f).setEaseType(GoEaseType.CubicOut))
            .setOnCompleteHandler((c) =>
            {
                // Deactivates only after the fade finishes, so the fade-out stays visible.
                gameObject.SetActive(false);
            });
    }

    #endregion
}
