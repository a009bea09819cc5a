/*
 * Sways an object around its x axis with a random tilt offset chosen once at Start.
 */
using System;

using UnityEngine;

public class SwingLamp : MonoBehaviour 
{
	int randCount;
	bool isRunnable = false;
	Vector3 startRot = Vector3.zero;
	
	// Use this for initialization
	void Start () 
	{
		// Range with int bounds excludes the maximum, so randCount is 1 to 5. An even value tilts
		// positive and an odd one negative: 4 gives 0.4 and 3 gives -0.3.
		randCount = UnityEngine.Random.Range(1, 6);
		
		if (randCount%2 == 0)
		{
			startRot = GameTools.V3(randCount / 10.0f, this.gameObject.transform.localRotation.eulerAngles.y, this.gameObject.transform.localRotation.eulerAngles.z);
		}
		else
		{
			startRot = GameTools.V3(-(randCount / 10.0f), this.gameObject.transform.localRotation.eulerAngles.y, this.gameObject.transform.localRotation.eulerAngles.z);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		// Time.time drives every lamp in the same phase, swinging ±2 degrees around each lamp's
		// offset.
		transform.localRotation = Quaternion.Euler(GameTools.V3(((Mathf.Sin(Time.time) * 2) + startRot.x), startRot.y, startRot.z));
	}
}
