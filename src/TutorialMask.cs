/*
 * Parks the selection far from the origin, looking up a child named Selection when none is
 * assigned; if there is none, it does nothing.
 */
using UnityEngine;

public class TutorialMask : MonoBehaviour
{
	public Transform selection;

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
