/*
 * Animates a target-lock marker. StartAnimation shrinks it from double size while fading in;
 * EndAnimation grows it to 1.5 times while fading out, then asks Battle2DGui to destroy the marker
 * for that position. Both first cancel any running tweens.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class EnemyLockTargetScript : MonoBehaviour
{
    public UIWidget widget;

    private GoTween _tween;
    private GoTween _alphaTween;
    private bool _isEnding;

    public void StartAnimation()
    {
        _Stop();
        _isEnding = false;
        widget.alpha = 0f;
        transform.localScale = Vector3.one * 2f;
        _tween = Go.to(transform, 0.25f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEase.CubicOut));
        _alphaTween = Go.to(this, 0.25f, new GoTweenConfig().floatProp("Alpha", 1f).setEaseType(GoEase.CubicOut));
    }

    public void EndAnimation(int posPt)
    {
        // Repeated EndAnimation calls cannot restart the exit; only StartAnimation clears the
        // flag.
        if (_isEnding)
        {
            return;
        }
        _Stop();
        _isEnding = true;
        _tween = Go.to(transform, 0.2f, new GoTweenConfig().scale(Vector3.one * 1.5f).setEaseType(GoEase.CubicIn));
        _alphaTween = Go.to(this, 0.2f, new GoTweenConfig().floatProp("Alpha", 0f).setEaseType(GoEase.CubicIn));
        // Only the scale tween's completion triggers destruction; both tweens last 0.2 s.
        _tween.setOnCompleteHandler(c =>
        {
            _tween = null;
            BaseSingleton<Battle2DGui>.GetInstance().DestroyEnemyTargetUi(posPt);
        });
    }

    private void _Stop()
    {
        if (_tween != null)
        {
            _tween.destroy();
            _tween = null;
        }
        if (_alphaTween != null)
        {
            _alphaTween.destroy();
            _alphaTween = null;
        }
    }

    //Tween Property//
    public float Alpha
    {
        get { return widget.alpha; }
        set { widget.alpha = value; }
    }
}
