/*
 * Each frame, copies the three public alpha values into the "_Alpha" float of the pearl,
 * background-mask and door-mask renderers' materials, skipping any renderer that is unassigned.
 */
using UnityEngine;

public class AlphaChanger : MonoBehaviour 
{
	public MeshRenderer mr;
	public MeshRenderer bgMask;
	public MeshRenderer doorMask;
	public float alpha4Pearl = 0f;
	public float alpha4Mask = 0f;
	public float alpha4DoorMask = 0f;

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (mr != null)
		{
			mr.material.SetFloat ("_Alpha", alpha4Pearl);
		}
		
		if (bgMask != null)
		{
			bgMask.material.SetFloat ("_Alpha", alpha4Mask);
		}
		
		if (doorMask != null)
		{
			doorMask.material.SetFloat ("_Alpha", alpha4DoorMask);
		}
	}
}
