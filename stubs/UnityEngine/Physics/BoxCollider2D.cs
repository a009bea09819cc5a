// Stand-in for UnityEngine.BoxCollider2D: a switchable 2D box.
namespace UnityEngine
{
    public class BoxCollider2D : Behaviour { }
}
