// Stands in for GoKit's GoTweenChain: tweens and delays one after the other.
public class GoTweenChain : AbstractGoTweenCollection
{
    public GoTweenChain append(AbstractGoTween tween)
    {
        add(duration, tween, tween.totalDuration);
        return this;
    }

    public GoTweenChain appendDelay(float delay)
    {
        add(duration, null, delay);
        return this;
    }
}
