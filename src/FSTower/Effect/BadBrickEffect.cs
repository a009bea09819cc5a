using UnityEngine;

namespace FSTower.Effect
{
    // The merge-count effect of the bad bricks (Stone, Bomb); TowerResources keeps no pool of it (Acquire returns null).
    public class BadBrickEffect : MonoBehaviour
    {
    }
}
