// Stand-in for UnityEngine.AssetBundle: plain, loads nothing.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		/// <summary>
		/// Always null here; Unity returns the named asset from the bundle.
		/// </summary>
		public Object LoadAsset(string name) { return null; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public void Unload(bool unloadAllLoadedObjects) { Destroy(this); }
	}
}
