/*
 * Builds a flat shadow-receiver mesh from the scene geometry around this object. Update polls each
 * frame until an object named "BackgroundHolder" exists, then walks its hierarchy once. Triangles
 * whose bounding box overlaps a square around this object's local position are copied into arrays
 * that grow from node to node. Their UVs come from their position on the chosen plane. The
 * collected vertices, UVs and indices then replace this object's MeshFilter mesh, and isDone is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowMesh : MonoBehaviour {

	GameObject go;
	/// <summary>
	/// Side length of the square the UVs span; the cull square is twice as wide.
	/// </summary>
	public float shadowRadiu = 20;

	int _vertCnt = 0;
	int _uvCnt = 0;
	int _triangleCnt = 0;
	Vector3[] _verticesF;
	Vector2[] _uvF;
	int[] _trianglesF;

	public bool isDone;
	public bool checkFromTop;
	public bool checkFromSide;
	public bool checkFromFront;

	void Start () {
		int ui, up;
	}
	/// <summary>
	/// Recurses depth-first over p and all its descendants. Nodes without a MeshFilter add nothing,
	/// but their children are still visited.
	/// </summary>
	void _GetMeshNode(Transform p, ref Vector3 areaSize, ref Vector3 areaMin, ref Vector3 areaMax, ref Vector3 areaMin2, ref Vector3 areaMax2){
		MeshFilter mf = p.gameObject.GetComponent<MeshFilter>();
		if(mf!=null){
			int _cnt = 0;
			int _cap = 0;
			for(int sc = 0; sc<mf.mesh.subMeshCount; sc++){
				if(mf.mesh.GetTopology(sc) == MeshTopology.Triangles){
					// GetTriangles holds three indices per triangle, so length times three gives
					// nine slots per triangle: three vertices for each of the three directions.
					_cap += mf.mesh.GetTriangles(sc).Length*3;
				}
			}
			Vector3[] vif = new Vector3[_cap];
			Vector2[] uvf = new Vector2[_cap];
			int[] tsp = new int[_cap];
			int ui;
			int up;
			for(ui = 0; ui<mf.mesh.subMeshCount; ui++){
				
				if(mf.mesh.GetTopology(ui) != MeshTopology.Triangles){
					continue;
				}
				int[] tsi = mf.mesh.GetTriangles(ui);
				int ts = tsi.Length/3;
				for(up=0; up<ts; up++){
					Vector3 v0,v1,v2;
					// canAdd is shared by the three checks below, so once one direction rejects a
					// triangle the later ones skip it too; a triangle that passes is appended once
					// per enabled direction.
					bool canAdd = true;
					
					v0 = p.transform.TransformPoint(mf.mesh.vertices[tsi[up*3]]);
					v1 = p.transform.TransformPoint(mf.mesh.vertices[tsi[up*3+1]]);
					v2 = p.transform.TransformPoint(mf.mesh.vertices[tsi[up*3+2]]);
					
					Vector3 vTemp0 = new Vector3(Mathf.Min(v0.x, Mathf.Min(v1.x, v2.x)), Mathf.Min(v0.y, Mathf.Min(v1.y, v2.y)), Mathf.Min(v0.z, Mathf.Min(v1.z, v2.z)));
					Vector3 vTemp1 = new Vector3(Mathf.Max(v0.x, Mathf.Max(v1.x, v2.x)), Mathf.Max(v0.y, Mathf.Max(v1.y, v2.y)), Mathf.Max(v0.z, Mathf.Max(v1.z, v2.z)));
						
					// The top view uses x and z. A triangle is rejected when its bounds lie wholly
					// outside areaMin2..areaMax2 on either axis, and UVs map areaMin..areaMax to
					// 0..1. For example, with shadowRadiu 20 at the origin the UV range is
					// -10..10, so x = 5 gives u = 0.75.
					if(checkFromTop==true){
						if(areaMin2.x > vTemp1.x || areaMin2.z > vTemp1.z || areaMax2.x < vTemp0.x || areaMax2.z < vTemp0.z){
							canAdd = false;
						}
						if(canAdd==true){

							vif[_cnt*3] = v0;
							uvf[_cnt*3].x = (v0.x-areaMin.x)/(areaMax.x-areaMin.x);
							uvf[_cnt*3].y = (v0.z-areaMin.z)/(areaMax.z-areaMin.z);

							vif[_cnt*3+1] = v1;
							uvf[_cnt*3+1].x = (v1.x-areaMin.x)/(areaMax.x-areaMin.x);
							uvf[_cnt*3+1].y = (v1.z-areaMin.z)/(areaMax.z-areaMin.z);

							vif[_cnt*3+2] = v2;
							uvf[_cnt*3+2].x = (v2.x-areaMin.x)/(areaMax.x-areaMin.x);
							uvf[_cnt*3+2].y = (v2.z-areaMin.z)/(areaMax.z-areaMin.z);

							tsp[_cnt*3] = _cnt*3;
							tsp[_cnt*3+1] = _cnt*3+1;
							tsp[_cnt*3+2] = _cnt*3+2;

							_cnt++;
						}
					}
					// The side view works the same way with y as u and z as v.
					if(checkFromSide==true){
						if(areaMin2.y > vTemp1.y || areaMin2.z > vTemp1.z || areaMax2.y < vTemp0.y || areaMax2.z < vTemp0.z){
							canAdd = false;
						}
						if(canAdd==true){
							vif[_cnt*3] = v0;
							uvf[_cnt*3].x = (v0.y-areaMin.y)/(areaMax.y-areaMin.y);
							uvf[_cnt*3].y = (v0.z-areaMin.z)/(areaMax.z-areaMin.z);
							
							vif[_cnt*3+1] = v1;
							uvf[_cnt*3+1].x = (v1.y-areaMin.y)/(areaMax.y-areaMin.y);
							uvf[_cnt*3+1].y = (v1.z-areaMin.z)/(areaMax.z-areaMin.z);
							
							vif[_cnt*3+2] = v2;
							uvf[_cnt*3+2].x = (v2.y-areaMin.y)/(areaMax.y-areaMin.y);
							uvf[_cnt*3+2].y = (v2.z-areaMin.z)/(areaMax.z-areaMin.z);
							
							tsp[_cnt*3] = _cnt*3;
							tsp[_cnt*3+1] = _cnt*3+1;
							tsp[_cnt*3+2] = _cnt*3+2;

							_cnt++;
						}
					}
					// The front view uses x as u and y as v.
					if(checkFromFront==true){
						if(areaMin2.x > vTemp1.x || areaMin2.y > vTemp1.y || areaMax2.x < vTemp0.x || areaMax2.y < vTemp0.y){
							canAdd = false;
						}
						if(canAdd==true){
							vif[_cnt*3] = v0;
							uvf[_cnt*3].x = (v0.x-areaMin.x)/(areaMax.x-areaMin.x);
							uvf[_cnt*3].y = (v0.y-areaMin.y)/(areaMax.y-areaMin.y);
							
							vif[_cnt*3+1] = v1;
							uvf[_cnt*3+1].x = (v1.x-areaMin.x)/(areaMax.x-areaMin.x);
							uvf[_cnt*3+1].y = (v1.y-areaMin.y)/(areaMax.y-areaMin.y);
							
							vif[_cnt*3+2] = v2;
							uvf[_cnt*3+2].x = (v2.x-areaMin.x)/(areaMax.x-areaMin.x);
							uvf[_cnt*3+2].y = (v2.y-areaMin.y)/(areaMax.y-areaMin.y);
							
							tsp[_cnt*3] = _cnt*3;
							tsp[_cnt*3+1] = _cnt*3+1;
							tsp[_cnt*3+2] = _cnt*3+2;

							_cnt++;
						}
					}
				}
				
			}
			if(_cnt>0){
				// Grows the stored arrays by this node's triangles, copying earlier data first;
				// vertices are stored relative to this object's local position.
				Vector3[] _vertTemp = new Vector3[_cnt*3+_vertCnt];
				if(_vertCnt>0){
					_verticesF.CopyTo(_vertTemp,0);
				}
				for(up=0; up<_cnt*3; up++){
					_vertTemp[up+_vertCnt] = vif[up] - gameObject.transform.localPosition;
				}
				
				Vector2[] _uvTemp = new Vector2[_cnt*3+_uvCnt];
				if(_uvCnt>0){
					_uvF.CopyTo(_uvTemp,0);
				}
				for(up=0; up<_cnt*3; up++){
					_uvTemp[up+_uvCnt] = uvf[up];
				}
					
				int[] _trianglesTemp = new int[_cnt*3+_triangleCnt];
				if(_triangleCnt>0){
					_trianglesF.CopyTo(_trianglesTemp,0);
				}
				for(up=0; up<_cnt*3; up++){
					// New indices are shifted by the vertex count held so far; if earlier nodes
					// left 6 vertices, this node's index 0 becomes 6.
					_trianglesTemp[up+_triangleCnt] = tsp[up]+_vertCnt;
				}
					
				_verticesF = _vertTemp;
				_uvF = _uvTemp;
				_trianglesF = _trianglesTemp;
					
				_vertCnt = _vertTemp.Length;
				_uvCnt = _uvTemp.Length;
				_triangleCnt = _trianglesTemp.Length;
			}

		}
		if(p.childCount > 0){
			for(int ui = 0; ui<p.childCount; ui++){
				_GetMeshNode(p.GetChild(ui), ref areaSize, ref areaMin, ref areaMax, ref areaMin2, ref areaMax2);
			}
		}
	}

	void Update () {
		if(go==null){
			go = GameObject.Find("BackgroundHolder");
			if(go!=null){
				// The UV square has half-extent shadowRadiu/2 and the cull square half-extent
				// shadowRadiu, both centred on this object's local position.
				Vector3 areaSize = new Vector3(shadowRadiu, shadowRadiu, shadowRadiu);
				Vector3 areaMin = gameObject.transform.localPosition - areaSize/2;
				Vector3 areaMax = gameObject.transform.localPosition + areaSize/2;
				Vector3 areaMin2 = gameObject.transform.localPosition - areaSize;
				Vector3 areaMax2 = gameObject.transform.localPosition + areaSize;
				_GetMeshNode(go.transform, ref areaSize, ref areaMin, ref areaMax, ref areaMin2, ref areaMax2);
				
				MeshFilter mf = gameObject.GetComponent<MeshFilter>();
				if(mf==null){
					mf = gameObject.AddComponent<MeshFilter>();
				}
				if(mf.mesh==null){
					mf.mesh = new Mesh();
				}
				// Vertices are assigned before triangles so every index refers to an existing
				// vertex. Rotation and scale are then reset so the stored offsets are not rotated
				// or scaled again.
				mf.mesh.vertices = _verticesF;
				mf.mesh.uv = _uvF;
				mf.mesh.triangles = _trianglesF;
				gameObject.transform.localRotation = Quaternion.Euler(0,0,0);
				gameObject.transform.localScale = Vector3.one;
				isDone = true;
			}
		}
	}
}
