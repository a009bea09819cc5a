// NGUI replacement: UIRoot, the top of a UI tree: it scales the tree so that its manual size fits the screen.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth;
	public bool fitHeight = true;

	// Height of the screen in the root's units.
	public int activeHeight
	{
		get
		{
			float aspect = Screen.width / (float)Mathf.Max(1, Screen.height);
			float initialAspect = manualWidth / (float)Mathf.Max(1, manualHeight);
			if (fitWidth && (!fitHeight || aspect < initialAspect)) return Mathf.RoundToInt(manualWidth / aspect);
			return manualHeight;
		}
	}

	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in list.ToArray())
			if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void Start() { Update(); }

	void Update()
	{
		float s = 2f / Mathf.Max(1, activeHeight);
		if (transform.localScale.x != s) transform.localScale = new Vector3(s, s, s);
	}
}
