/*
 * Plays a one-shot finger-tap hint over a point in the 3D battle scene, then destroys itself. The
 * point is projected through the scene camera to screen space and back through the 2D GUI's
 * orthographic camera, so the finger sits over the same spot on screen. The chain fades in,
 * presses, releases, presses again, holds for 0.6 s, releases and fades out, taking 1.9 s in all.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class ShowEnemyInfoFingerScript : MonoBehaviour
{
    public UIWidget widget;
    public Transform tFinger;

    public void StartAnimation(Transform parent, Vector3 position)
    {
        transform.SetParent(parent, false);
        Vector3 screenPos = BaseSingleton<CamPathController>.GetInstance().sceneCamera.WorldToScreenPoint(position);
        Vector3 pos = BaseSingleton<Battle2DGui>.GetInstance().GetOrthoCamera().ScreenToWorldPoint(screenPos);
        // z is zeroed so the widget stays on the GUI plane.
        pos.z = 0f;
        transform.position = pos;
        transform.localScale = Vector3.one;
        widget.alpha = 0f;

        GoTweenChain chain = new GoTweenChain();
        chain.append(Go.to(this, 0.2f, new GoTweenConfig().floatProp("Alpha", 1f).setEaseType(GoEase.CubicOut)))
            .append(Go.to(tFinger, 0.2f, new GoTweenConfig().scale(Vector3.one * 0.8f).setEaseType(GoEase.CubicIn)))
            .append(Go.to(tFinger, 0.2f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEase.CubicOut)))
            .append(Go.to(tFinger, 0.2f, new GoTweenConfig().scale(Vector3.one * 0.8f).setEaseType(GoEase.CubicIn)))
            .appendDelay(0.6f)
            .append(Go.to(tFinger, 0.2f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEase.CubicOut)))
            .append(Go.to(this, 0.3f, new GoTweenConfig().floatProp("Alpha", 0f).setEaseType(GoEase.CubicIn)));
        chain.setOnCompleteHandler(c =>
        {
            Destroy(gameObject);
        });
        chain.play();
    }

    //Tween Property//
    public float Alpha
    {
        // The fade tweens this through the string name "Alpha", so renaming the property breaks
        // it.
        get { return widget.alpha; }
        set { widget.alpha = value; }
    }
}
