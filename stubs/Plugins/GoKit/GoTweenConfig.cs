// Stands in for GoKit's GoTweenConfig: the fluent list of properties and settings of a tween.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    internal float delay;
    internal int iterations = 1;
    internal GoEaseType easeType = GoEaseType.Linear;
    internal GoUpdateType updateType = GoUpdateType.Update;
    internal Action<AbstractGoTween> onCompleteHandler;

    GoTweenConfig Add(GoTweenProperty property)
    {
        properties.Add(property);
        return this;
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(new GoTweenProperty(propertyName, endValue, isRelative)); }
    public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false) { return Add(new GoTweenProperty(propertyName, endValue, isRelative)); }
    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false) { return Add(new GoTweenProperty(propertyName, endValue, isRelative)); }
    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) { return Add(new GoTweenProperty(propertyName, endValue, isRelative)); }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoTweenProperty(t => ((Transform)t).localPosition, (t, v) => ((Transform)t).localPosition = (Vector3)v, endValue, isRelative));
    }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoTweenProperty(t => ((Transform)t).position, (t, v) => ((Transform)t).position = (Vector3)v, endValue, isRelative));
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoTweenProperty(t => ((Transform)t).localScale, (t, v) => ((Transform)t).localScale = (Vector3)v, endValue, isRelative));
    }

    internal GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false)
    {
        return Add(new GoTweenProperty(t => ((Transform)t).localEulerAngles, (t, v) => ((Transform)t).localEulerAngles = (Vector3)v, endValue, isRelative));
    }

    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false)
    {
        return Add(new GoTweenProperty(t => ((RectTransform)t).anchoredPosition, (t, v) => ((RectTransform)t).anchoredPosition = (Vector2)v, endValue, isRelative));
    }

    public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
    {
        // shakeType is ignored and only position is shaken, while GoKit's GoShakeType is a set of
        // flags that can also shake scale and euler angles.
        return Add(new GoShakeProperty(shakeMagnitude, frameMod, useLocalProperties));
    }

    public GoTweenConfig materialColor(Color endValue, string colorName = "_Color", bool isRelative = false)
    {
        return Add(new GoTweenProperty(m => ((Material)m).GetColor(colorName), (m, v) => ((Material)m).SetColor(colorName, (Color)v), endValue, isRelative));
    }

    internal GoTweenConfig materialFloat(string propertyName, float endValue)
    {
        return Add(new GoTweenProperty(m => ((Material)m).GetFloat(propertyName), (m, v) => ((Material)m).SetFloat(propertyName, (float)v), endValue, false));
    }

    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    public GoTweenConfig setIterations(int iterations) { this.iterations = iterations; return this; }
    public GoTweenConfig setUpdateType(GoUpdateType setUpdateType) { updateType = setUpdateType; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
}
