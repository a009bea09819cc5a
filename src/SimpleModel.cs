/*
 * Drives one Live2D model: Start loads the model, textures and optional physics, each Update
 * rebuilds its parameters in a fixed order, and OnRenderObject draws it. _Param records each
 * parameter's first-seen value as its default and seeds _pose. _pose is written back at the start
 * of every frame, so motion, blinking, expression, touch, breath and lip sync layer on a stable
 * base instead of accumulating. PlayMotion and PlayExpression parse assets indexed by enum value
 * and replace the current one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using live2d;
using live2d.framework;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SimpleModel : MonoBehaviour
{
    private const float FADE_TIME = 0.5f;

    public TextAsset mocFile;
    public TextAsset physicsFile;
    public Texture2D[] textureFiles;
    public TextAsset[] motionFiles; // in L2DMotion order
    public TextAsset[] expressionFiles; // in L2DExpression order

    /// <summary>
    /// Parsed motion with one value per frame per parameter; from holds the values each curve
    /// blends out of, captured on its first update.
    /// </summary>
    private class Motion
    {
        public float fps = 30f;
        public float time;
        public bool immediate;
        public Dictionary<string, float[]> curves = new Dictionary<string, float[]>();
        public Dictionary<string, float> from = new Dictionary<string, float>();
    }

    /// <summary>
    /// Parsed expression: parallel lists of id, value and blend mode, plus a fade weight from 0 to
    /// 1.
    /// </summary>
    private class Expression
    {
        public float weight;
        public bool stopping;
        public List<string> ids = new List<string>();
        public List<float> values = new List<float>();
        public List<string> calcs = new List<string>();
    }

    private Live2DModelUnity _model;
    private L2DPhysics _physics;
    private Matrix4x4 _canvas;
    private EyeBlinkMotion _eyeBlink = new EyeBlinkMotion();
    private L2DTouchHandler _touch = new L2DTouchHandler();
    private AudioSource _audioSource;
    private float[] _wave = new float[256];
    private Motion _motion;
    private Expression _expression;
    private Dictionary<string, float> _pose = new Dictionary<string, float>();
    private Dictionary<string, float> _defaults = new Dictionary<string, float>();

    public AudioSource audioSource
    {
        get
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            return _audioSource;
        }
    }

    public AudioClip audioClip
    {
        get { return audioSource.clip; }
        set
        {
            audioSource.clip = value;
            if (value != null)
            {
                audioSource.Play();
            }
        }
    }

    void Start()
    {
        Live2D.init();
        _model = Live2DModelUnity.loadModel(mocFile.bytes);
        for (int i = 0; i < textureFiles.Length; i++)
        {
            _model.setTexture(i, textureFiles[i]);
        }
        if (physicsFile != null)
        {
            _physics = L2DPhysics.load(physicsFile.bytes);
        }
        float w = _model.getCanvasWidth();
        // Bottom = width and top = 0 put y = 0 at the top, with the canvas width used for both
        // axes.
        _canvas = Matrix4x4.Ortho(0f, w, w, 0f, -50f, 50f);
    }

    void Update()
    {
        // Order matters: the restored pose is the base, motion curves overwrite it, blinking and
        // the expression adjust it, and touch, breath, mouth and physics come last before update.
        foreach (KeyValuePair<string, float> p in _pose)
        {
            _model.setParamFloat(p.Key, p.Value);
        }
        _UpdateMotion();
        _eyeBlink.setParam(_model);
        _UpdateExpression();

        _touch.Update();
        // Touch adds to this frame's restored value: touch X of 1 turns the head by 30 and the
        // body by 10.
        _model.setParamFloat("PARAM_ANGLE_X", _Param("PARAM_ANGLE_X") + _touch.X * 30f);
        _model.setParamFloat("PARAM_ANGLE_Y", _Param("PARAM_ANGLE_Y") + _touch.Y * 30f);
        _model.setParamFloat("PARAM_BODY_ANGLE_X", _Param("PARAM_BODY_ANGLE_X") + _touch.X * 10f);
        _model.setParamFloat("PARAM_EYE_BALL_X", _Param("PARAM_EYE_BALL_X") + _touch.X);
        _model.setParamFloat("PARAM_EYE_BALL_Y", _Param("PARAM_EYE_BALL_Y") + _touch.Y);
        // Three-second period, swinging between 0 and 1.
        _model.setParamFloat("PARAM_BREATH", 0.5f + 0.5f * Mathf.Sin(UtSystem.getUserTimeMSec() / 1000f * 2f * Mathf.PI / 3f));

        if (audioSource.isPlaying)
        {
            audioSource.GetOutputData(_wave, 0);
            float sum = 0f;
            foreach (float s in _wave)
            {
                sum += Mathf.Abs(s);
            }
            // Read once so the mouth's starting value is recorded as its default before it is
            // overwritten.
            _Param("PARAM_MOUTH_OPEN_Y");
            // Mean absolute sample times 10, clamped: a mean of 0.05 opens the mouth to 0.5.
            _model.setParamFloat("PARAM_MOUTH_OPEN_Y", Mathf.Clamp01(sum / _wave.Length * 10f));
        }

        if (_physics != null)
        {
            _physics.updateParam(_model);
        }
        _model.update();
    }

    void OnRenderObject()
    {
        _model.setMatrix(transform.localToWorldMatrix * _canvas);
        _model.draw();
    }

    public void PlayMotion(L2DMotion motion, bool immediate = false)
    {
        _motion = new Motion();
        _motion.immediate = immediate;
        // Lines take the form key=v1,v2,...; lines without a key before '=' and '#' lines are
        // skipped, $fps sets the frame rate, and other $ keys or keys containing ':' are ignored.
        foreach (string raw in motionFiles[(int)motion].text.Split('\n'))
        {
            string line = raw.Trim();
            int eq = line.IndexOf('=');
            if (eq <= 0 || line[0] == '#')
            {
                continue;
            }
            string key = line.Substring(0, eq);
            if (key == "$fps")
            {
                _motion.fps = _Float(line.Substring(eq + 1));
            }
            else if (key[0] != '$' && key.IndexOf(':') < 0)
            {
                _motion.curves[key] = Array.ConvertAll(line.Substring(eq + 1).Split(','), _Float);
            }
        }
    }

    public void PlayExpression(L2DExpression expression)
    {
        // Expects a params array of entries with id and val, where calc defaults to add; the new
        // expression starts at weight 0 and fades in, replacing the current one at once.
        JsonData data = JsonMapper.ToObject(expressionFiles[(int)expression].text)["params"];
        _expression = new Expression();
        for (int i = 0; i < data.Count; i++)
        {
            _expression.ids.Add((string)data[i]["id"]);
            _expression.values.Add(_Float(data[i]["val"].ToString()));
            _expression.calcs.Add(data[i]["calc"] == null ? "add" : (string)data[i]["calc"]);
        }
    }

    public void StopExpression()
    {
        if (_expression != null)
        {
            _expression.stopping = true;
        }
    }

    /// <summary>
    /// Unlike StopExpression, this drops the expression immediately and puts its parameters back to
    /// their recorded defaults.
    /// </summary>
    public void ResetExpressionParam()
    {
        if (_expression == null)
        {
            return;
        }
        foreach (string id in _expression.ids)
        {
            if (_defaults.ContainsKey(id))
            {
                _pose[id] = _defaults[id];
            }
        }
        _expression = null;
    }

    public void SetArmToDefault()
    {
        _motion = null;
        // Keys are copied first because assigning entries while enumerating the dictionary's keys
        // would throw.
        foreach (string id in new List<string>(_pose.Keys))
        {
            if (id.Contains("ARM"))
            {
                _pose[id] = _defaults[id];
            }
        }
    }

    public void StopAudio()
    {
        audioSource.Stop();
    }

    public void SyncCurrentSFXVolume()
    {
        audioSource.volume = BaseSingleton<AudioManager>.GetInstance().sfxVolume;
    }

    void _UpdateMotion()
    {
        if (_motion == null)
        {
            return;
        }
        if (_motion.from.Count == 0)
        {
            foreach (string id in _motion.curves.Keys)
            {
                _motion.from[id] = _Param(id);
            }
        }
        _motion.time += Time.deltaTime;
        float frame = _motion.time * _motion.fps;
        // Blending into the motion takes FADE_TIME (0.25 s gives weight 0.5); immediate motions
        // start at full weight.
        float weight = _motion.immediate ? 1f : Mathf.Clamp01(_motion.time / FADE_TIME);
        bool finished = true;
        foreach (KeyValuePair<string, float[]> c in _motion.curves)
        {
            float[] v = c.Value;
            // Example: 0.1 s at 30 fps is frame 3.0, so v[3] is used, and frame 3.4 mixes in 40 %
            // of v[4]; past the end, both indices stay on the last value.
            int i = Mathf.Min((int)frame, v.Length - 1);
            float value = Mathf.Lerp(v[i], v[Mathf.Min(i + 1, v.Length - 1)], frame - i);
            _pose[c.Key] = Mathf.Lerp(_motion.from[c.Key], value, weight);
            _model.setParamFloat(c.Key, _pose[c.Key]);
            // The motion ends once every curve reaches its last frame (31 values at 30 fps take 1
            // s), and its final values remain in _pose.
            finished &= frame >= v.Length - 1;
        }
        if (finished)
        {
            _motion = null;
        }
    }

    void _UpdateExpression()
    {
        if (_expression == null)
        {
            return;
        }
        // Weight moves by deltaTime / 0.5 each frame, so fading in or out takes 0.5 s.
        _expression.weight = Mathf.Clamp01(_expression.weight + (_expression.stopping ? -Time.deltaTime : Time.deltaTime) / FADE_TIME);
        for (int i = 0; i < _expression.ids.Count; i++)
        {
            float value = _Param(_expression.ids[i]);
            switch (_expression.calcs[i])
            {
            // mult scales by a factor blended from 1 to val, set moves toward val, and anything
            // else adds val × weight (val 0.6 at weight 0.5 adds 0.3).
            case "mult":
                value *= Mathf.Lerp(1f, _expression.values[i], _expression.weight);
                break;
            case "set":
                value = Mathf.Lerp(value, _expression.values[i], _expression.weight);
                break;
            default:
                value += _expression.values[i] * _expression.weight;
                break;
            }
            _model.setParamFloat(_expression.ids[i], value);
        }
        if (_expression.stopping && _expression.weight <= 0f)
        {
            _expression = null;
        }
    }

    float _Param(string id)
    {
        float value = _model.getParamFloat(id);
        if (!_defaults.ContainsKey(id))
        {
            _defaults[id] = value;
            _pose[id] = value;
        }
        return value;
    }

    static float _Float(string s)
    {
        // Invariant culture keeps '.' as the decimal separator whatever the device locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
