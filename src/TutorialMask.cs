using UnityEngine;

// The tutorial's dark mask with a see-through "Selection" hole over the part to press.
public class TutorialMask : MonoBehaviour
{
	public Transform selection;

	// Moves the hole off the screen: the whole screen is masked and nothing is pointed at.
	public void SetOutside()
	{
		if (selection == null)
		{
			selection = transform.Find("Selection");
		}
		if (selection != null)
		{
			selection.localPosition = new Vector3(10000f, 10000f, 0f);
		}
	}
}
