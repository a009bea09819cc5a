// Stand-in for UnityEngine.AsyncOperation: a background task that a coroutine can wait for.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool _isDone;

		public bool isDone { get { return _isDone; } }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			_isDone = true;
			progress = 1f;
			Action<AsyncOperation> handler = completed;
			if (handler != null) handler(this);
		}
	}
}
