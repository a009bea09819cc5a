// NGUI replacement: UIDrawCall, the batch a panel would draw widgets with. Nothing is drawn, so widgets have none.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public Material dynamicMaterial;
}
