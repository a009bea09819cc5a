/*
 * A generic pool built on a free list and an active list. AcquireObject first takes the most
 * recently freed object. Failing that, when auto release is on and the active list has reached
 * capacity, it recycles the oldest active object. Otherwise it creates a new one. Release runs the
 * cleanup hook and moves objects back to the free list.
 */
using System;
using System.Collections.Generic;

namespace MH
{
	public class MObjectPool<T>
	{
		protected class ObjectList : List<T>
		{
			public int Length()
			{
				return Count;
			}
		}

		protected ObjectList _freeList = new ObjectList();
		protected ObjectList _activeList = new ObjectList();
		private readonly int _capacity;
		private readonly bool _noAutoRelease;

		public MObjectPool(int capacity, bool noAutoRelease)
		{
			_capacity = capacity;
			_noAutoRelease = noAutoRelease;
		}

		public T AcquireObject()
		{
			T obj;
			if (_freeList.Count > 0)
			{
				obj = _freeList[_freeList.Count - 1];
				_freeList.RemoveAt(_freeList.Count - 1);
			}
			else if (!_noAutoRelease && _activeList.Count > 0 && _activeList.Count >= _capacity)
			{
				obj = _activeList[0];
				_activeList.RemoveAt(0);
				_CleanUpObject(obj);
			}
			else
			{
				obj = _CreateObject();
			}
			_activeList.Add(obj);
			return obj;
		}

		public void ReleaseObject(T obj)
		{
			// Objects not in the active list are ignored, including ones already released, so a
			// double release adds nothing twice to the free list.
			if (_activeList.Remove(obj))
			{
				_CleanUpObject(obj);
				_freeList.Add(obj);
			}
		}

		public void ReleaseAllObjects()
		{
			for (int i = 0; i < _activeList.Count; i++)
			{
				_CleanUpObject(_activeList[i]);
				_freeList.Add(_activeList[i]);
			}
			_activeList.Clear();
		}

		public virtual void CleanUp()
		{
			_freeList.Clear();
			_activeList.Clear();
		}

		protected virtual T _CreateObject()
		{
			return Activator.CreateInstance<T>();
		}

		protected virtual void _CleanUpObject(T obj)
		{
		}

		protected void _FillUpPool()
		{
			// Creates only as many as are missing up to capacity, counting active objects too.
			while (_freeList.Count + _activeList.Count < _capacity)
				_freeList.Add(_CreateObject());
		}
	}
}
