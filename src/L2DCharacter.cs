/*
 * Wraps a Live2D model with named parameters, optional eye blinking, physics, touch input, a
 * motion manager and audio-driven lip sync. A caller runs Update each frame to compute parameters,
 * then Render to apply the matrix and physics and draw. Subclasses add behaviour through the
 * UpdateParam and UpdateMotion hooks.
 */
using System.Collections.Generic;
using live2d;
using live2d.framework;
using UnityEngine;

public class L2DCharacter {

	public live2d.Live2DModelUnity Model { get { return _model; } }

	protected Live2DModelUnity	_model;
	protected EyeBlinkMotion	_eyeBlink;
	protected L2DPhysics		_physics;
	protected Dictionary<string, L2DParam> _params;
	protected L2DTouchHandler	_touch;
	protected AudioSource		_audioPlayer;
	protected L2DMotionManager _motionManager;

	protected bool _useEyeBlink;
	private bool _isLibSyncing = false;

	/// <summary>
	/// Loads the model and textures from the component's resource paths. Only this constructor
	/// picks up an AudioSource, and it turns on lip sync at once when one is present.
	/// </summary>
	public L2DCharacter(L2DMonoBehaviour go, bool useEyeBlink) {
		_useEyeBlink = useEyeBlink;
		if(_useEyeBlink) {
			_eyeBlink = new EyeBlinkMotion();
		}
		_params = new Dictionary<string, L2DParam>();
		_touch = new L2DTouchHandler();
		_motionManager = new L2DMotionManager();
		_model = Live2DModelUnity.loadModel(Resources.Load<TextAsset>(go.path).bytes);
		SetTextures(go.tPath);
		SetupModel();
		_audioPlayer = go.GetComponent<AudioSource>();
		if(_audioPlayer != null) {
			_audioPlayer.enabled = true;
			Speak();
		}
	}

	/// <summary>
	/// The private constructor sets up blinking, parameters, touch and motions, then the model is
	/// loaded; no audio source is attached on this path.
	/// </summary>
	public L2DCharacter(string path, string[] tPaths, bool useEyeBlink = false) : this(useEyeBlink) {
		_model = Live2DModelUnity.loadModel(Resources.Load<TextAsset>(path).bytes);
		SetTextures(tPaths);
		SetupModel();
	}

	public L2DCharacter(byte[] modelData, Texture2D[] textures, bool useEyeBlink = false) : this(useEyeBlink) {
		_model = Live2DModelUnity.loadModel(modelData);
		SetTextures(textures);
		SetupModel();
	}

	private L2DCharacter(bool useEyeBlink) {
		_useEyeBlink = useEyeBlink;
		if(_useEyeBlink) {
			_eyeBlink = new EyeBlinkMotion();
		}
		_params = new Dictionary<string, L2DParam>();
		_touch = new L2DTouchHandler();
		_motionManager = new L2DMotionManager();
    }

	/// <summary>
	/// Reading a missing key returns null; assignment adds the key or replaces its value.
	/// </summary>
	protected L2DParam this[string key] {
		get { return _params.ContainsKey(key) ? _params[key] : null; }
		set {
			if (_params.ContainsKey(key)) {
				_params[key] = value;
			} else {
				_params.Add(key, value);
			}
		}
	}
	
	public Vector3	Position {
		get { return _position; }
		set { _position = value; }
	}

	public Vector3	Rotation {
		get { return _EulerAngle; }
		set { _EulerAngle = value; }
	}
	public Vector3	Scale {
		get { return _scale; }
		set { _scale = value; }
	}
	/// <summary>
	/// Copies world position, Euler angles and lossy scale; later changes to the Transform are not
	/// followed.
	/// </summary>
	public Transform transform {
		set {
			var t = (Transform) value;
			Position	= t.position;
			Rotation	= t.eulerAngles;
			Scale		= t.lossyScale;
		}
	}

	protected Vector3 _position = Vector3.zero;
	protected Vector3 _EulerAngle = Vector3.zero;
	protected Vector3 _scale = Vector3.one;

	public Matrix4x4	ModelMatrix { get { return Matrix4x4.TRS(_position, Quaternion.Euler(_EulerAngle), _scale); } }
	public Matrix4x4	ViewMatrix { get; set; }
	public Matrix4x4	ProjectionMatrix { get; set; }
	public Matrix4x4	MVPMatrix { get { return ModelMatrix * ViewMatrix * ProjectionMatrix; } }

	protected bool isMotionFinished { get { return _motionManager.isFinished(); } }

	/// <summary>
	/// Orthographic projection over a square of the canvas width, with top 0 and bottom w, so y
	/// grows downward. Registers the mouth parameter that lip sync drives.
	/// </summary>
	private void SetupModel() {
		float w = _model.getCanvasWidth();
		ProjectionMatrix = Matrix4x4.Ortho(0, w, w, 0, -50f, 50f);
		this["PARAM_MOUTH_OPEN_Y"] = new L2DParam("PARAM_MOUTH_OPEN_Y", 0f, 0f, 1f);
	}

	public void RemovePhysics() {
		_physics = null;
	}
	public void SetPhysics(byte[] physicsData) {
		_physics = L2DPhysics.load(physicsData);
	}
	public void SetPhysics(TextAsset physicsData) {
		SetPhysics(physicsData.bytes);
	}
	public void SetPhysics(string physicsDataPath) {
		SetPhysics(Resources.Load<TextAsset>(physicsDataPath).bytes);
	}
	public void SetTextures(string[] tPaths) {
		Texture2D t = null;
		var max = tPaths.Length;
		for (int i = 0;i < max;++i) {
			t = Resources.Load<Texture2D>(tPaths[i]);
			SetTexture(i, t);
		}
	}
	public void SetTextures(Texture2D[] ts) {
		var max = ts.Length;
		for(int i =0;i<max;++i) {
			SetTexture(i, ts[i]);
		}
	}
	public void SetTexture(int index, Texture2D texture) {
		_model.setTexture(index, texture);
	}
	
	/// <summary>
	/// Starts the motion at priority 3 and plays the clip, but only when an AudioSource exists.
	/// </summary>
	public void Speak(AudioClip clip, AMotion motion) {
		if(_audioPlayer != null) {
			_motionManager.startMotionPrio(motion, 3);
			_audioPlayer.PlayOneShot(clip);
			_isLibSyncing = true;
		}
	}
	/// <summary>
	/// Once set, _isLibSyncing stays true, since nothing in the class clears it, so UpdateMotion
	/// stops being called.
	/// </summary>
	public void Speak() {
		if(_audioPlayer != null) {
			_isLibSyncing = true;
		}
	}

	/// <summary>
	/// Order: touch state, blink values written into the model, subclass parameter targets, then
	/// each registered parameter applied, and finally the motion manager's values.
	/// </summary>
	public void Update() {
		_touch.Update();
		if(_useEyeBlink) {
			_eyeBlink.setParam(_model);
		}
		UpdateParam();
		SetupParam();
		if(!_isLibSyncing) {
			UpdateMotion();
		}
		_motionManager.updateParam(_model);
    }
	protected virtual void UpdateParam() {
    }
	protected virtual void UpdateMotion() {
    }
	/// <summary>
	/// The mouth is set from volume times 10; an average amplitude of 0.05, for example, gives 0.5.
	/// GetCurrentVolume is reached only here, where lip sync implies an AudioSource.
	/// </summary>
	private void SetupParam() {
		foreach(var pair in _params) {
			pair.Value.Run(_model);
        }
		
		if(_isLibSyncing) {
			float val = GetCurrentVolume() * 10;
			this["PARAM_MOUTH_OPEN_Y"].updateValue(val);
        }

    }

	/// <summary>
	/// Physics is applied before model.update, so its parameter changes are included in the drawn
	/// frame.
	/// </summary>
	public void Render() {
		_model.setMatrix(MVPMatrix);
		if(_physics != null) {
			_physics.updateParam(_model);
        }
		_model.update();
		_model.draw();
	}

	
	
	protected float GetModelParam(string param) {
		return _model.getParamFloat(param);
	}

	/// <summary>
	/// Mean absolute amplitude of the latest 256 output samples of channel 0.
	/// </summary>
	protected float GetCurrentVolume() {
		var wave = new float[256];
		var avg = 0f;
		_audioPlayer.GetOutputData(wave, 0);
		for (var i = 0;i< wave.Length;++i) {
			avg += Mathf.Abs(wave[i]);
		}
		return avg / 256;
	}
}
