// Stands in for GoKit's GoTweenFlow: tweens that start at given times.
public class GoTweenFlow : AbstractGoTweenCollection
{
    public GoTweenFlow insert(float startTime, AbstractGoTween tween)
    {
        add(startTime, tween, tween.totalDuration);
        return this;
    }
}
