/*
 * Counters a detected speed change by setting Time.timeScale to the inverse of the reported
 * factor. This lasts for a number of frames equal to that factor times the CheatDetector tolerance
 * count, after which timeScale returns to 1. A GUI toggle can turn compensation off, which forces
 * normal time every frame.
 */
using UnityEngine;
using AntiCheatTools.CheatDetection;

public class ExampleSpeedManipulationPrevention : MonoBehaviour
{
	/// <summary>
	/// Frames of compensation left, as a double because it is the speed factor times the tolerance
	/// count; for example, factor 2.0 with a tolerance of 5 gives 10 frames.
	/// </summary>
	double mFramesUntilNormal;

	[SerializeField] bool mShouldHandleSpeedModification = true;

	/// <summary>
	/// 1.0 means no compensation is in progress and serves as the guard in the handler.
	/// </summary>
	double mNextUpdateSpeed = 1.0;

	void Start()
	{
		CheatDetector.OnDetectSpeedModifications += OnDetectSpeedModifications;
	}

	void OnDetectSpeedModifications(object cheatedObject)
	{
		// We only want to adapt to a new speed once.
		if(mNextUpdateSpeed == 1.0)
		{
			// The payload must be a boxed double; unboxing anything else throws.
			mNextUpdateSpeed = (double)cheatedObject;
			mFramesUntilNormal += mNextUpdateSpeed * CheatDetector.GetToleranceCount;
		}
	}

	void Update()
	{
		if (mShouldHandleSpeedModification)
		{
			if (mFramesUntilNormal > 0)
			{
				--mFramesUntilNormal;
				// A factor of 2.0 sets timeScale to 0.5, and fixedDeltaTime scales with it to
				// 0.01, so physics steps keep pace with scaled time.
				Time.timeScale = (float)(1.0 / mNextUpdateSpeed);
				Time.fixedDeltaTime = 0.02f * Time.timeScale;
			}
			else
			{
				// Resetting to 1.0 re-arms the handler for the next detection.
				mNextUpdateSpeed = 1.0;
				Time.timeScale = 1.0f;
				Time.fixedDeltaTime = 0.02f * Time.timeScale;
			}
		}
		else
		{
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
		}
	}

	void OnGUI()
	{
		mShouldHandleSpeedModification = GUI.Toggle(new Rect(0.0f, 0.0f, 175.0f, 25.0f), mShouldHandleSpeedModification, "Prevent Speed Modification?");
	}
}
