// Stands in for GoKit's GoTween: animates the config's properties of one target.
using System.Collections.Generic;

/// <summary>
/// Reads start values on the first step past the delay, then sets each property from looped, eased
/// progress, holding the end after the last loop.
/// </summary>
public class GoTween : AbstractGoTween
{
    internal readonly object target;
    readonly List<GoTweenProperty> _properties;
    readonly GoEaseType _easeType;
    bool _didInit;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        delay = config.delay;
        iterations = config.iterations;
        updateType = config.updateType;
        _easeType = config.easeType;
        _properties = config.properties;
        _onComplete = config.onCompleteHandler;
        state = GoTweenState.Running;
    }

    internal override bool isValid
    {
        get { return target != null && !(target is UnityEngine.Object && (UnityEngine.Object)target == null); }
    }

    protected override void goTo(float time)
    {
        if (time < delay) return;
        if (!_didInit)
        {
            _didInit = true;
            foreach (GoTweenProperty p in _properties) p.Prepare(target);
        }
        float local = time - delay;
        float progress;
        if (duration <= 0f || (iterations >= 0 && local >= duration * iterations)) progress = 1f;
        else progress = (local % duration) / duration;
        float eased = GoEasing.Ease(_easeType, progress);
        foreach (GoTweenProperty p in _properties) p.Apply(target, progress, eased);
    }
}
