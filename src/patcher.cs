/*
 * Each instance's Start empties a static list that all patcher instances share.
 */
using UnityEngine;
using System.Collections.Generic;

public class patcher : MonoBehaviour
{
	[HideInInspector]
	public string text;
	static List<string> failStartTime = new List<string>();

	void Start ()
	{
        failStartTime.Clear();
	}
}
