/*
 * Records press and drag messages as public flags that other code can poll.
 */
using UnityEngine;

public class PointerEvent : MonoBehaviour
{

	public bool isPress;
	public bool isDragging;

	public void OnPress(bool press) {
		isPress = press;
	}

	public void OnDragStart() {
		isDragging = true;
	}

	public void OnDrag() {
		isDragging = true;
	}

	public void OnDragEnd() {
		isDragging = false;
	}

}
