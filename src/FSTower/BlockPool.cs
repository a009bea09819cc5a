/*
 * Maintains a pool of Block instances cloned from one prefab, and passes each clone the shared
 * model array when it is created. The pool parks every block it owns, whether new or returned,
 * under the given parent transform, far from the origin and at near-zero scale, so idle blocks
 * stay out of sight. CleanUp destroys the game objects in both the free and active lists before
 * the base pool clears its own state.
 */
using System;
using UnityEngine;
using MH;
using FSTower.Blocks;

namespace FSTower
{
	public class BlockPool : MObjectPool<Block>
	{
		public BlockPool(int capacity, Block prefab, BlockModel[] models, Transform parent)
			: base(capacity, false)
		{
			_prefab = prefab;
			_parent = parent;
			_models = models;

			// _CreateObject reads _prefab and _models, and SetTransformForPool reads _parent, so
			// these fields must be assigned before this call can create any objects.
			_FillUpPool();
		}

        ~BlockPool()
        {
            _prefab = null;
            _parent = null;
        }

		public override void CleanUp()
		{
			if (_freeList != null)
			{
				for (int i = 0; i < _freeList.Length(); i++)
				{
					Block block = _freeList[i];
					if (block != null)
					{
						UnityEngine.Object.Destroy(block.gameObject);
					}
				}
			}

			if (_activeList != null)
			{
				for (int i = 0; i < _activeList.Length(); i++)
				{
					Block block = _activeList[i];
					if (block != null)
					{
						UnityEngine.Object.Destroy(block.gameObject);
					}
				}
			}

			base.CleanUp();
		}

		protected override Block _CreateObject()
		{
			Block block = UnityEngine.Object.Instantiate(_prefab) as Block;

			// New blocks are initialised with BlockType.Count rather than a specific type, and
			// every one receives the same _models array.
			block.Init(BlockType.Count, _models);
			this.SetTransformForPool(block.transform);

			return block;
		}

		protected override void _CleanUpObject(Block block)
		{
			// The base cleanup runs first, then the block is parked again and its OnReleaseToPool
			// hook is called.
			base._CleanUpObject(block);

			SetTransformForPool(block.transform);
			block.OnReleaseToPool();
		}

		private void SetTransformForPool(Transform transform)
		{
			transform.parent = _parent;
			// The offset of 100000 on each axis, together with a scale of 0.001, keeps a pooled
			// block far outside any normal view while it stays a child of _parent.
			transform.localPosition = new Vector3(100000.0f, 100000.0f, 100000.0f);
			transform.localEulerAngles = Vector3.zero;
			transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}

		//
		// Fields
		//

		private Block _prefab;
		private BlockModel[] _models;
		private Transform _parent;
	}
}
