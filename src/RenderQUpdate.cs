/*
 * Every LateUpdate, sets rq as the render queue on one renderer's material, first taking the
 * renderer's own material instance if none was assigned.
 */
using UnityEngine;

public class RenderQUpdate : MonoBehaviour {
	public Renderer renderer;
	public Material material;
	public int rq = 3000;              // значение порядка рендеринга
	
	void Start () {}
	
	void LateUpdate () {
		if (renderer != null) {
			if (material == null) {
				material = renderer.material;

			}
			
			if (material != null) {
				material.renderQueue = rq;
				renderer.material = material;
			}
		}
	}
}
