// Stands in for GoKit's tween properties: one animated value of a target (a named member, a Transform value, a material value, a shake).
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Captures a start value in Prepare and writes its blend toward the end value in each Apply. Named
/// members are found by reflection, and relative ends are added to the start. The shake variant
/// jitters a Transform every frameMod-th step, shrinks as progress grows, and snaps back at the
/// end.
/// </summary>
internal class GoTweenProperty
{
    readonly string _member;
    Func<object, object> _get;
    Action<object, object> _set;
    readonly object _end;
    readonly bool _relative;
    object _from, _to;

    public GoTweenProperty(string member, object end, bool relative)
    {
        _member = member;
        _end = end;
        _relative = relative;
    }

    public GoTweenProperty(Func<object, object> get, Action<object, object> set, object end, bool relative)
    {
        _get = get;
        _set = set;
        _end = end;
        _relative = relative;
    }

    public virtual void Prepare(object target)
    {
        if (_get == null)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            PropertyInfo p = target.GetType().GetProperty(_member, flags);
            if (p != null)
            {
                _get = o => p.GetValue(o);
                _set = (o, v) => p.SetValue(o, v);
            }
            else
            {
                FieldInfo f = target.GetType().GetField(_member, flags);
                if (f == null) throw new MissingMemberException(target.GetType().Name, _member);
                _get = o => f.GetValue(o);
                _set = (o, v) => f.SetValue(o, v);
            }
        }
        _from = _get(target);
        _to = _relative ? Add(_from, _end) : _end;
    }

    public virtual void Apply(object target, float progress, float eased)
    {
        _set(target, Lerp(_from, _to, eased));
    }

    static object Add(object a, object b)
    {
        if (a is float) return (float)a + Convert.ToSingle(b);
        if (a is int) return (int)a + (int)b;
        if (a is Vector2) return (Vector2)a + (Vector2)b;
        if (a is Vector3) return (Vector3)a + (Vector3)b;
        return (Color)a + (Color)b;
    }

    static object Lerp(object a, object b, float t)
    {
        if (a is float) { float x = (float)a; return x + (Convert.ToSingle(b) - x) * t; }
        if (a is int) { int x = (int)a; return (int)Math.Round(x + ((int)b - x) * t); }
        if (a is Vector2) { Vector2 x = (Vector2)a; return x + ((Vector2)b - x) * t; }
        if (a is Vector3) { Vector3 x = (Vector3)a; return x + ((Vector3)b - x) * t; }
        Color c = (Color)a, d = (Color)b;
        return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
    }
}

internal class GoShakeProperty : GoTweenProperty
{
    readonly Vector3 _magnitude;
    readonly int _frameMod;
    readonly bool _local;
    Vector3 _origin;
    int _frame;

    public GoShakeProperty(Vector3 magnitude, int frameMod, bool local) : base(null, null, false)
    {
        _magnitude = magnitude;
        _frameMod = frameMod < 1 ? 1 : frameMod;
        _local = local;
    }

    public override void Prepare(object target)
    {
        Transform t = (Transform)target;
        _origin = _local ? t.localPosition : t.position;
    }

    public override void Apply(object target, float progress, float eased)
    {
        Vector3 p = _origin;
        if (progress < 1f)
        {
            if (_frame++ % _frameMod != 0) return;
            float left = 1f - eased;
            p += new Vector3(UnityEngine.Random.Range(-_magnitude.x, _magnitude.x) * left, UnityEngine.Random.Range(-_magnitude.y, _magnitude.y) * left, UnityEngine.Random.Range(-_magnitude.z, _magnitude.z) * left);
        }
        if (_local) ((Transform)target).localPosition = p; else ((Transform)target).position = p;
    }
}
