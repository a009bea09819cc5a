// NGUI replacement: UIStretch, the legacy stretch script; the game only keeps a reference to it.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
}
