// Stands in for GoKit's GoKitTweenExtensions: shortcut tweens on Transforms and Materials.
using UnityEngine;

/// <summary>
/// Each helper builds a one-property config and starts it on the target with Go.to.
/// </summary>
public static class GoKitTweenExtensions
{
    public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
    }

    public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().position(endValue, isRelative));
    }

    public static GoTween localEulerAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().localEulerAngles(endValue, isRelative));
    }

    public static GoTween floatTo(this Material self, float duration, float endValue, string propertyName)
    {
        return Go.to(self, duration, new GoTweenConfig().materialFloat(propertyName, endValue));
    }
}
