// Stands in for GoKit's Go: keeps the running tweens on a hidden object and advances them each frame.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
    static Go _instance;
    readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

    static Go instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GoKit");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Go>();
            }
            return _instance;
        }
    }

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween)
    {
        List<AbstractGoTween> tweens = instance._tweens;
        if (!tweens.Contains(tween)) tweens.Add(tween);
    }

    internal static void removeTween(AbstractGoTween tween)
    {
        if (_instance != null) _instance._tweens.Remove(tween);
    }

    public static void killAllTweensWithTarget(object target)
    {
        if (_instance == null) return;
        foreach (AbstractGoTween t in _instance._tweens.ToArray())
        {
            if (t is GoTween && Equals(((GoTween)t).target, target)) t.destroy();
            else if (t is AbstractGoTweenCollection) ((AbstractGoTweenCollection)t).destroyTweensWithTarget(target);
        }
    }

    void Update()
    {
        foreach (AbstractGoTween t in _tweens.ToArray())
        {
            if (t.state != GoTweenState.Running) continue;
            // Only the Update loop is driven here, with scaled or unscaled frame time, while GoKit
            // also runs LateUpdate and FixedUpdate tweens in those Unity callbacks.
            t.advanceTo(t.elapsed + (t.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime));
            if (t.state == GoTweenState.Complete || t.state == GoTweenState.Destroyed) _tweens.Remove(t);
        }
    }
}
