// Stand-in for UnityEngine.Time: the frame clock that PlayerLoop.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		internal static double _time, _unscaledTime, _fixedTime, _levelLoadTime;
		static float _deltaTime, _unscaledDeltaTime;
		static bool _inFixedStep;

		public static float time { get { return (float)(_inFixedStep ? _fixedTime : _time); } }
		public static float deltaTime { get { return _inFixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float unscaledTime { get { return (float)_unscaledTime; } }
		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
		public static float fixedTime { get { return (float)_fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeSinceLevelLoad { get { return (float)(_time - _levelLoadTime); } }
		public static float realtimeSinceStartup { get { return (float)_unscaledTime; } }
		/// <summary>
		/// Not smoothed: this returns the last scaled frame delta, while Unity averages over recent
		/// frames.
		/// </summary>
		public static float smoothDeltaTime { get { return _deltaTime; } }
		public static int frameCount { get; private set; }

		/// <summary>
		/// The delta is not clamped to maximumDeltaTime here, unlike Unity, where deltaTime never
		/// exceeds that value.
		/// </summary>
		internal static void BeginFrame(float deltaTime)
		{
			frameCount++;
			_unscaledDeltaTime = deltaTime;
			_unscaledTime += deltaTime;
			_deltaTime = deltaTime * timeScale;
			_time += _deltaTime;
		}

		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || _fixedTime + fixedDeltaTime > _time + 1e-6) return false;
			_fixedTime += fixedDeltaTime;
			_inFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps() { _inFixedStep = false; }

		internal static void LevelLoaded() { _levelLoadTime = _time; }

		internal static void Reset()
		{
			_time = _unscaledTime = _fixedTime = _levelLoadTime = 0;
			_deltaTime = _unscaledDeltaTime = 0f;
			_inFixedStep = false;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
