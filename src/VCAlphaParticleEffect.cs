/*
 * Tints this object's particle mesh and start color. SetColor stores bytes and a matching Color
 * and sets a flag. The next Update applies them to the mesh vertices when a renderer mesh was
 * found at Awake, and to the particle system, whose emission it then turns on.
 */
using UnityEngine;

public class VCAlphaParticleEffect : MonoBehaviour {
	
	private byte _rVal, _gVal, _bVal, _aVal;
	private bool _isUpdate;
	private ParticleSystemRenderer _r;
	private ParticleSystem _s;
	private Color32[] _color;
	private Color _cVal = new Color(1.0f,1.0f,1.0f,1.0f);

	
	void Awake(){
		_r = gameObject.GetComponent<ParticleSystemRenderer>();
		_s = gameObject.GetComponent<ParticleSystem>();
		if(_r != null && _r.mesh != null)
		{
			_color = new Color32[_r.mesh.vertexCount];
		}
	}
	
	void OnEnable()
	{
		// After enabling, emission stays off until a pending SetColor is applied, either by the
		// direct Update call below or by a later frame.
		if(_s != null)
			_s.enableEmission = false;
		
		Update();
	}

	// Update is called once per frame
	void Update () {
	
		if(_isUpdate)
		{
			if(_r !=null && _color != null)
			{
				for(int i=0; i< _color.Length; i++)
				{
					_color[i].r = _rVal;
					_color[i].g = _gVal;
					_color[i].b = _bVal;
					_color[i].a = _aVal;
				}
				
				_r.mesh.colors32 = _color;

			}
			
			
			if(_s != null)
			{
				_s.startColor = _cVal;
				_s.enableEmission = true;
			}
			
			_isUpdate = false;
		}
	}

	
	public void SetColor(byte r, byte g, byte b, byte a)
	{
		_rVal = r;
		_gVal = g;
		_bVal = b;
		_aVal = a;
		
		// Dividing by 256 maps 255 to about 0.996, not 1.0.
		_cVal.r = r/256.0f;
		_cVal.g = g/256.0f;
		_cVal.b = b/256.0f;
		_cVal.a = a/256.0f;
		
		_isUpdate = true;
	}
	
	
}
