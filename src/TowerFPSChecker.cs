/*
 * Smooths frame time with a moving average and exposes it as milliseconds and frames per second.
 */
using UnityEngine;

public class TowerFPSChecker : MonoBehaviour
{
	private float deltaTime = 0.0f;

	public float fps;
	public float msec;

	void Update()
	{
	    deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	    msec = deltaTime * 1000.0f;
	    fps = 1.0f / deltaTime;
	}
}
