/*
 * Anchors the attached UIWidget so it stretches over a container rect, looking the container up
 * again on Start, on every enable and from the inspector context menu. The container is the
 * MHCanvasResize container on the UI root object when one exists, else the nearest parent UIRect.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class FindContainer : MonoBehaviour
{
	private void Start()
	{
		this.widget = base.GetComponent<UIWidget>();
		this.FindIt();
	}

	private void OnEnable()
	{
		this.FindIt();
	}

	[ContextMenu("Find the container")]
	public void FindIt()
	{
		GameObject gameObject = GameObject.Find("UI/UI Root");
		UIRoot component = (!(gameObject != null)) ? null : gameObject.GetComponent<UIRoot>();
		MHCanvasResize component2 = (!(component != null)) ? null : component.GetComponent<MHCanvasResize>();
		if (component2 != null)
		{
			this.container = component2.container;
		}
		else
		{
			this.container = base.GetComponentInParent<UIRect>();
		}
		if (this.container == null)
		{
			// With no container found, the anchor is cleared instead of being left on an old
			// target.
			this.widget.SetAnchor((Transform)null);
		}
		else
		{
			this.widget.SetAnchor(this.container.gameObject, 0f, 0, 0f, 0, 1f, 0, 1f, 0);
		}
	}

	public UIWidget widget;

	public UIRect container;
}
