// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb._awoken && !_destroyed && _gameObject._inScene && _gameObject.activeInHierarchy)
					PlayerLoop.Call(mb, value ? PlayerLoop.Messages(mb).OnEnable : PlayerLoop.Messages(mb).OnDisable, null);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && _gameObject.activeInHierarchy; } }
	}
}
