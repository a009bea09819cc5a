/*
 * Sets opaque black vertex colors on a mask mesh and remaps its UVs when it wakes. Alpha clamps to
 * 0..1 and writes that value into every vertex's alpha.
 */
using UnityEngine;

public class TowerMask : MonoBehaviour
{
	public MeshFilter meshFilter;
	public Color32[] color;
	public Transform tf;


    float _alpha = 1;
	public float Alpha
	{
		get
		{
			return _alpha;
		}

		set
		{
			value = Mathf.Clamp(value, 0, 1);
            
			for (int i = 0; i < color.Length; i++) {
				color[i].a = (byte)(value*255);
            }

			meshFilter.mesh.colors32 = color;

            _alpha = value;
		}
	}

	void Awake()
	{
		tf = transform;
		meshFilter = GetComponent<MeshFilter>();
		color = new Color32[meshFilter.mesh.vertexCount];
		for (int i = 0, imax = color.Length; i < imax; i++) {
			color[i].r = 0;
			color[i].g = 0;
			color[i].b = 0;
			color[i].a = 255;
		}
		meshFilter.mesh.colors32 = color;
		
		Vector2[] uv = meshFilter.mesh.uv;
		for (int i = 0, imax = uv.Length; i < imax; i++) {
			// For example, a UV of (1024, 0) becomes (0.5, about 0.249) after the scale and shift.
			uv[i].x /= 2048f;
			uv[i].y /= 2048f;
			uv[i].y += 510f/2048f;
		}
		meshFilter.mesh.uv = uv;
	}
}
