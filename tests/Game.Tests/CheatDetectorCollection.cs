using AntiCheatTools.CheatDetection;
using UnityEngine;
using Xunit;

// Tests that rely on the one CheatDetector instance and its static events.
[CollectionDefinition("CheatDetector", DisableParallelization = true)]
public class CheatDetectorCollection
{
	// The detector only reports while an instance lives in the scene, as in the game.
	public static void EnsureDetector()
	{
		// Adds a detector only when none reports yet, so repeated calls keep a single instance.
		if (!CheatDetector.IsDetectingMemoryModifcation)
		{
			new GameObject("CheatDetector").AddComponent<CheatDetector>();
		}
	}
}
