// Stand-in for UnityEngine.Sprite: a named picture asset.
namespace UnityEngine
{
    public class Sprite : Object { }
}
