/*
 * A game object pool whose new objects get their own material instances on every renderer,
 * inactive ones included. A material change on one pooled object therefore doesn't reach the
 * others.
 */
using UnityEngine;

namespace MH
{
	public class MGameObjectNSShaderPool : MGameObjectPool
	{
		public MGameObjectNSShaderPool(int capacity, GameObject prefab, Transform parent)
			: base(capacity, prefab, parent)
		{
		}

		protected override GameObject _CreateObject()
		{
			GameObject go = base._CreateObject();
			foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
				r.materials = r.materials;	// reading materials gives the renderer its own copies
			return go;
		}
	}
}
