/*
 * Pools instances of one prefab under a parent. It creates the full capacity up front and never
 * recycles active objects. Objects are inactive while free and activated when acquired. Release
 * deactivates and reparents them, and CleanUp destroys every object, free or active.
 */
using UnityEngine;

namespace MH
{
	public class MGameObjectPool : MObjectPool<GameObject>
	{
		private GameObject _prefab;
		private Transform _parent;

		public MGameObjectPool(int capacity, GameObject prefab, Transform parent)
			: base(capacity, true)
		{
			_prefab = prefab;
			_parent = parent;
			_FillUpPool();
		}

		/// <summary>
		/// "new" hides the base method, so calls made through an MObjectPool&lt;GameObject&gt;
		/// reference skip the activation.
		/// </summary>
		public new GameObject AcquireObject()
		{
			GameObject go = base.AcquireObject();
			go.SetActive(true);
			return go;
		}

		public override void CleanUp()
		{
			for (int i = 0; i < _freeList.Length(); i++)
				Object.Destroy(_freeList[i]);
			for (int i = 0; i < _activeList.Length(); i++)
				Object.Destroy(_activeList[i]);
			base.CleanUp();
		}

		protected override GameObject _CreateObject()
		{
			GameObject go = Object.Instantiate(_prefab) as GameObject;
			go.transform.SetParent(_parent, false);
			go.SetActive(false);
			return go;
		}

		protected override void _CleanUpObject(GameObject go)
		{
			go.SetActive(false);
			go.transform.SetParent(_parent, false);
		}
	}
}
