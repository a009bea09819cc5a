// Stands in for GoKit's AbstractGoTweenCollection: runs its tweens at their start times on its own clock.
using System.Collections.Generic;

/// <summary>
/// Starts paused and registered with Go. Added tweens are taken off Go and advanced on this clock,
/// offset by their start times, and are destroyed along with the collection.
/// </summary>
public abstract class AbstractGoTweenCollection : AbstractGoTween
{
    class Item
    {
        public float start;
        public AbstractGoTween tween;
    }

    readonly List<Item> _items = new List<Item>();

    protected AbstractGoTweenCollection()
    {
        state = GoTweenState.Paused;
        Go.addTween(this);
    }

    // the collection drives the tween from now on, not Go
    protected void add(float start, AbstractGoTween tween, float length)
    {
        if (tween != null)
        {
            Go.removeTween(tween);
            tween.play();
            _items.Add(new Item { start = start, tween = tween });
        }
        if (start + length > duration) duration = start + length;
    }

    internal void destroyTweensWithTarget(object target)
    {
        foreach (Item i in _items)
            if (i.tween is GoTween && Equals(((GoTween)i.tween).target, target)) i.tween.destroy();
    }

    protected override void goTo(float time)
    {
        foreach (Item i in _items)
        {
            if (time < i.start || i.tween.state == GoTweenState.Complete || i.tween.state == GoTweenState.Destroyed) continue;
            i.tween.advanceTo(time - i.start);
        }
    }

    public override void destroy()
    {
        base.destroy();
        foreach (Item i in _items) i.tween.destroy();
    }
}
