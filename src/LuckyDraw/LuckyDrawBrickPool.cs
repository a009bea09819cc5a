/*
 * Keeps a pool of LDBrick objects for the lucky draw. Each brick is created from a prefab, given
 * prepared meshes, a physics body from LuckyDrawPhysic and the brick controller, and parked far
 * off screen under a holder transform. The pool fills up as soon as it is built, and CleanUp
 * destroys both free and handed-out bricks before the base pool cleans up.
 */
using UnityEngine;

using MH;

namespace LuckyDraw
{
	public class LuckyDrawBrickPool : MObjectPool<LDBrick>
	{
		LDBrick _prefab;
		LDBrickMeshes _meshes;
		LuckyDrawPhysic _physic;
		LuckyDrawBrickController _controller;
		Transform _parent;

		public LuckyDrawBrickPool(int capacity, LDBrick prefab
			, LDBrickMeshes meshes, LuckyDrawPhysic physic
			, LuckyDrawBrickController controller, Transform parent) : base(capacity, false)
		{
			// Fields are assigned before _FillUpPool because _CreateObject reads them for every
			// brick it builds.
			_prefab = prefab;
			_meshes = meshes;
			_physic = physic;
			_controller = controller;
			_parent = parent;

			_FillUpPool();
		}

		~LuckyDrawBrickPool()
		{
			_prefab = null;
			_parent = null;
		}

		public override void CleanUp()
		{
			LDBrick brick;

			for (int i = 0; i < _freeList.Length(); i++)
			{
				brick = _freeList[i];
				GameObject.Destroy(brick.gameObject);
			}

			for (int i = 0; i < _activeList.Length(); i++)
			{
				brick = _activeList[i];
				GameObject.Destroy(brick.gameObject);
			}
			
			base.CleanUp();
		}

		protected override LDBrick _CreateObject()
		{
			// Each brick gets its own instantiated, prepared meshes and a new physics body.
			LDBrick brick = GameObject.Instantiate(_prefab) as LDBrick;
			brick.Init(_controller
				, _meshes.PrepareMeshes(_meshes.InstantiateMeshes())
				, _physic.CreateBrickBody()
				);
			SetTransformForPool(brick);

			return brick;
		}
		protected override void _CleanUpObject(LDBrick block)
		{
			// Returned bricks are parked again and reset through OnReleaseToPool.
			base._CleanUpObject(block);

			SetTransformForPool(block);
			block.OnReleaseToPool();
		}

		void SetTransformForPool(LDBrick brick)
		{
			// Parks the brick under the holder at local x = 100000, with a 2D physics position of
			// (10000, 0), away from the draw.
			Transform trans = brick.transform;
			trans.parent = _parent;
			trans.localPosition = new Vector3(100000, 0, 0);
			trans.localEulerAngles = Vector3.zero;
			trans.localScale = Vector3.one;
			brick.Position2D = new Vector2(10000, 0);
		}
	}


}
