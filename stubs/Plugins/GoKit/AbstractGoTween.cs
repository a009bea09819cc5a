// Stands in for GoKit's AbstractGoTween: time, state, iterations and the update/complete handlers of a tween or a collection.
using System;

public abstract class AbstractGoTween
{
    public GoTweenState state { get; protected set; }
    public float duration { get; protected set; }
    internal float delay;
    internal int iterations = 1;
    internal GoUpdateType updateType;
    internal float elapsed;
    protected Action<AbstractGoTween> _onComplete;
    Action<AbstractGoTween> _onUpdate;

    internal float totalDuration { get { return iterations < 0 ? float.PositiveInfinity : delay + duration * iterations; } }

    internal virtual bool isValid { get { return true; } }

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { _onComplete = onComplete; }
    public void setOnUpdateHandler(Action<AbstractGoTween> onUpdate) { _onUpdate = onUpdate; }

    // sets the values for the given time since start (delay included)
    protected abstract void goTo(float time);

    internal void advanceTo(float time)
    {
        if (!isValid) { destroy(); return; }
        elapsed = time;
        goTo(time);
        if (time >= delay && _onUpdate != null) _onUpdate(this);
        if (time >= totalDuration && state != GoTweenState.Destroyed)
        {
            state = GoTweenState.Complete;
            if (_onComplete != null) _onComplete(this);
        }
    }

    public void play() { if (state != GoTweenState.Destroyed) state = GoTweenState.Running; }
    public void pause() { if (state == GoTweenState.Running) state = GoTweenState.Paused; }

    // jumps to the end values; the next update finishes the tween and calls its complete handler
    public void complete()
    {
        if (iterations < 0 || state == GoTweenState.Destroyed) return;
        elapsed = totalDuration;
        goTo(elapsed);
    }

    public virtual void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }
}
