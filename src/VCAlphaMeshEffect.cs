/*
 * Paints every vertex of this object's mesh one color. SetColor stores four bytes and sets a flag,
 * and the next Update writes them into all vertex colors once and clears the flag, so several
 * calls before that Update apply only the last.
 */
using UnityEngine;

public class VCAlphaMeshEffect : MonoBehaviour {
	
	private byte _rVal, _gVal, _bVal, _aVal;
	private bool _isUpdate;
	private MeshFilter _meshFilter;
	private Color32[] _color;
	                         
	void Awake(){
		_meshFilter = GetComponent<MeshFilter>();
		_color = new Color32[_meshFilter.mesh.vertexCount]; 
		
	}
	
	// Update is called once per frame
	void Update () {
	
		if(_isUpdate)
		{
			for(int i=0; i< _color.Length; i++)
			{
					_color[i].r = _rVal;
					_color[i].g = _gVal;
					_color[i].b = _bVal;
					_color[i].a = _aVal;
			}
			
			//変数(_meshFilter)に格納されたMeshのカラーをセット
			_meshFilter.mesh.colors32 = _color;
			_isUpdate = false;
		}
	}
	
	public void SetColor(byte r, byte g, byte b, byte a)
	{
		_rVal = r;
		_gVal = g;
		_bVal =b;
		_aVal=a;
		_isUpdate = true;
	}
}
