/*
 * Drives a quad-strip light mesh that brackets a range of tower blocks. Eight logical corner
 * points map onto 18 mesh vertices: a top row 0 to 3 and a bottom row 4 to 7, each running
 * outer-left, inner-left, inner-right, outer-right. Awake caches the mesh, remaps its UVs and sets
 * vertex alpha. Start fixes the x positions from the tower camera and then hides the object.
 * SetLightPosition must run before SetSideY, because it stores the top and bottom y values that
 * SetSideY offsets the outer points from.
 */
using UnityEngine;
using FSTower;


public class MergeDiamondBackLight : MonoBehaviour
{
	Camera _towerCamera;

	Transform _transform;
	MeshFilter _meshFilter;
	Mesh _mesh;
	
	Vector3 [] vertices;
	Color32 [] colors;
	
	float _startTopY;
	float _startBottomY;
	float _blockIndex = -1;
	
	/// <summary>
	/// The getter returns the first vertex of each point's group. The setter writes every duplicate
	/// vertex of that group (for example point 1 writes vertices 1, 2 and 3), so coincident
	/// vertices stay joined. The mesh must have at least 18 vertices.
	/// </summary>
	public Vector3 this[int i] {
		get {
			if (i < 0 || i > 7) {
				throw new UnityException();
			}
			
			switch (i) {
				case 0:
					return vertices[0];
				case 1:
					return vertices[1];
				case 2:
					return vertices[4];
				case 3:
					return vertices[7];
				case 4:
					return vertices[9];
				case 5:
					return vertices[11];
				case 6:
					return vertices[14];
				default: //case 7:
					return vertices[17];
			}
			
		}
		
		set {
			if (i < 0 || i > 7) {
				throw new UnityException();
			}
			
			switch (i) {
				case 0:
					vertices[0] = value;
					break;
				case 1:
					vertices[1] = value;
					vertices[2] = value;
					vertices[3] = value;
					break;
				case 2:
					vertices[4] = value;
					vertices[5] = value;
					vertices[6] = value;
					break;
				case 3:
					vertices[7] = value;
					vertices[8] = value;
					break;
				case 4:
					vertices[9] = value;
					vertices[10] = value;
					break;
				case 5:
					vertices[11] = value;
					vertices[12] = value;
					vertices[13] = value;
					break;
				case 6:
					vertices[14] = value;
					vertices[15] = value;
					vertices[16] = value;
					break;
				case 7:
					vertices[17] = value;
					break;
			}
			
			// Every single point write re-uploads the whole vertex array. SetLightPosition
			// therefore uploads eight times and SetSideY four times.
			_mesh.vertices = vertices;
			_meshFilter.mesh = _mesh;
			
		}
	}
	
	/// <summary>
	/// Alpha starts at 204/255 = 0.8 after Awake. The setter clamps to 0..1 and truncates when
	/// converting to a byte, so 0.5 stores 127.
	/// </summary>
	public float Alpha {
		get {
			return colors[0].a / 255f;
		}
		
		set {
			value = Mathf.Clamp(value, 0, 1);
			
			for (int i = 0; i < colors.Length; i++) {
				colors[i].a = (byte)(255 * value);
			}
			
			_mesh.colors32 = colors;
		}
	}
	
	/// <summary>
	/// Writes the clamped value to both x and y scale, while the getter reads only x.
	/// </summary>
	public float Scale {
		get {
			return _transform.localScale.x;
		}
		
		set {
			value = Mathf.Clamp(value, 0, 1);
			
			Vector3 localScale = _transform.localScale;
			localScale.x = localScale.y = value;
			_transform.localScale = localScale;
		}
		
	}
	
	void Awake()
	{
		_transform = transform;
		_meshFilter = GetComponent<MeshFilter>();
		_mesh = _meshFilter.mesh;
		
		//导出uv的时候放大了
		Vector2 [] uvs = _mesh.uv;
		for (int i = 0; i < uvs.Length; i++) {
			// Each UV shrinks to a sixteenth and moves by (0.75, 0.25). For example, (1, 1)
			// becomes (0.8125, 0.3125), keeping the lookup inside a small region of the texture.
			uvs[i].x *= 0.25f * 0.25f;
			uvs[i].y *= 0.25f * 0.25f;
			uvs[i].x += 0.75f;
			uvs[i].y += 0.25f;
		}
		_mesh.uv = uvs;
		
		
		colors = _mesh.colors32;
		for (int i = 0; i < colors.Length; i++) {
			colors[i].a = 204;
		}
		_mesh.colors32 = colors;
		
		// Later point writes modify this cached copy and push it back. They never read the mesh
		// again.
		vertices = _mesh.vertices;
		
	}
	
	void Start()
	{
		// Needs the FSTowerController instance to exist by this object's Start. The light is laid
		// out and then deactivated, so it starts hidden.
		_towerCamera = FSTowerController.GetInstance().towerCamera;
		SetInitPosition();
		
		gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		_towerCamera = null;
		
		_transform = null;
		_meshFilter = null;
		_mesh = null;
		
		vertices = null;
		colors = null;
	}
	
	void SetInitPosition()
	{
		// Projects the viewport's left edge back to the mesh's depth. camX becomes the horizontal
		// distance from the camera to that edge.
		Vector3 v = _towerCamera.ViewportToWorldPoint(new Vector3(0, 0, _transform.localPosition.z));
		
		float camX = _towerCamera.transform.position.x - v.x;
		
		v = new Vector3(-0.55f, 0, 9);
		v = _towerCamera.WorldToViewportPoint(v);
		v.z = _transform.localPosition.z;
		v = _towerCamera.ViewportToWorldPoint(v);
		// Gives the inner half-width: the world point at x = -0.55, depth 9, reprojected to the
		// mesh's depth and measured from the camera's x.
		float tiantpng = _towerCamera.transform.position.x - v.x;
		
		this[1] = new Vector3(-tiantpng, 0, 0);
		this[2] = new Vector3(tiantpng, 0, 0);
		this[5] = new Vector3(-tiantpng, 0, 0);
		this[6] = new Vector3(tiantpng, 0, 0);
		
		// Places the outer points 20% beyond the viewport edge on each side.
		this[0] = new Vector3(-camX*1.2f, 0, 0);
		this[4] = new Vector3(-camX*1.2f, 0, 0);
		this[3] = new Vector3(camX*1.2f, 0, 0);
		this[7] = new Vector3(camX*1.2f, 0, 0);
	}
	
	public void SetLightPosition(int topBlockIndex, int bottomBlockIndex)
	{
		// Swaps the arguments so that passing them in either order gives the same result.
		if (topBlockIndex < bottomBlockIndex) {
			int t = topBlockIndex;
			topBlockIndex = bottomBlockIndex;
			bottomBlockIndex = t;
		}
		// Example: top 2 and bottom 0 give topY = 3 × 0.38536587 ≈ 1.156 and bottomY = 0. The
		// object's y then moves to the midpoint, about 0.578.
		float topY = (topBlockIndex + 1f) * 0.38536587f;
		float bottomY = bottomBlockIndex * 0.38536587f;
		
		Vector3 position = _transform.localPosition;
		position.y = (topY + bottomY) / 2;
		_transform.localPosition = position;
		
		// Subtracting the new center turns the reprojected world y values into vertex offsets
		// relative to this object.
		float offsetY = -position.y;
		
		Vector3 v = new Vector3(0, topY, 9);
		v = _towerCamera.WorldToViewportPoint(v);
		v.z = _transform.localPosition.z;
		v = _towerCamera.ViewportToWorldPoint(v);
		
		_startTopY = offsetY + v.y;
		
		Vector3 p = this[0];
		p.y = _startTopY;
		this[0] = p;
		
		p = this[1];
		p.y = _startTopY;
		this[1] = p;
		
		p = this[2];
		p.y = _startTopY;
		this[2] = p;
		
		p = this[3];
		p.y = _startTopY;
		this[3] = p;
		
		v = new Vector3(0, bottomY, 9);
		v = _towerCamera.WorldToViewportPoint(v);
		v.z = _transform.localPosition.z;
		v = _towerCamera.ViewportToWorldPoint(v);
		
		_startBottomY = offsetY + v.y;
		
		p = this[4];
		p.y = _startBottomY;
		this[4] = p;
		
		p = this[5];
		p.y = _startBottomY;
		this[5] = p;
		
		p = this[6];
		p.y = _startBottomY;
		this[6] = p;
		
		p = this[7];
		p.y = _startBottomY;
		this[7] = p;
	}
	
	/// <summary>
	/// Moves only the outer points. It raises the top pair and lowers the bottom pair by offsetY
	/// from the stored starting values, while the inner points stay put. An offsetY of 0 restores
	/// the SetLightPosition layout.
	/// </summary>
	public void SetSideY(float offsetY)
	{
		float d;
		Vector3 p;
		
		d = _startTopY + offsetY;
		
		p = this[0];
		p.y = d;
		this[0] = p;
		
		p = this[3];
		p.y = d;
		this[3] = p;
		
		
		d = _startBottomY - offsetY;
		p = this[4];
		p.y = d;
		this[4] = p;
		
		p = this[7];
		p.y = d;
		this[7] = p;
	}
}
