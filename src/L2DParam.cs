/*
 * Holds one named Live2D model parameter with a default and a clamp range (0 and -1 to 1 unless
 * given). Callers set a target or let it ease back to the default, then Run writes the current
 * value into the model.
 */
using UnityEngine;

public class L2DParam
{
    private string _paramString;
    
    private float _defaultValue;

    private float _minValue;

    private float _maxValue;

    private float _currentValue;
    
    public L2DParam(string param) : this(param, 0f, -1f, 1f) {}

    public L2DParam(string param, float defaultValue) : this(param, defaultValue, -1f, 1f) { }

    public L2DParam(string param, float defaultValue, float minValue, float maxValue)
    {
        _paramString = param;
        _defaultValue = defaultValue;
        _minValue = minValue;
        _maxValue = maxValue;
        _currentValue = _defaultValue;
    }

    public string paramString { get { return _paramString; } }
    public float CurrentValue { get { return _currentValue; } }

    public void updateValue()
    {
        // Moves by at most Time.deltaTime per call, one unit per second, so easing from 1 back to
        // 0 takes about 1 s.
        float temp = Mathf.MoveTowards(_currentValue, _defaultValue, Time.deltaTime);
        updateValue(temp);
    }

    public void updateValue(float target)
    {
        // Out-of-range targets clamp, so 1.5 becomes 1 with the default range.
        float temp = Mathf.Clamp(target, _minValue, _maxValue);
        _currentValue = temp;
    }

    public void Run(live2d.Live2DModelUnity model)
    {
        model.setParamFloat(paramString, _currentValue);
    }
}
