/*
 * Empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace FSTower.Effect
{
    public class BadBrickEffect : MonoBehaviour
    {
    }
}
