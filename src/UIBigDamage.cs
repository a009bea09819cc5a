/*
 * Pops up a large damage number, one at a time. Open shows the comma-formatted value at double
 * scale, shrinks it to normal in 0.2 s, holds it 1 s and fades it out over 0.3 s, then hides it
 * and allows the next one.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class UIBigDamage : MonoBehaviour
{
    public UIWidget widget;
    public UILabel textDamage;

    private bool _isOpen;

    public bool Open(int millions)
    {
        // Returns false and shows nothing for zero or a negative value, or while a number is still
        // up.
        if (millions <= 0 || _isOpen)
        {
            return false;
        }
        _isOpen = true;
        textDamage.text = PublicString.ToCommaString(millions);
        widget.alpha = 1f;
        transform.localScale = Vector3.one * 2f;
        gameObject.SetActive(true);

        GoTweenChain chain = new GoTweenChain();
        chain.append(Go.to(transform, 0.2f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEase.BackOut)))
            .appendDelay(1f)
            .append(Go.to(this, 0.3f, new GoTweenConfig().floatProp("Alpha", 0f).setEaseType(GoEase.CubicIn)));
        chain.setOnCompleteHandler(c =>
        {
            gameObject.SetActive(false);
            _isOpen = false;
        });
        chain.play();
        return true;
    }

    //Tween Property//
    public float Alpha
    {
        // The fade reaches the widget through this property by its name "Alpha", so renaming the
        // property breaks the fade.
        get { return widget.alpha; }
        set { widget.alpha = value; }
    }
}
