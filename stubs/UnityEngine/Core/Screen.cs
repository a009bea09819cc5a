// Stand-in for UnityEngine.Screen and QualitySettings: a settable display size.
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Settable here, unlike Unity, where width and height are read-only and report the real
		/// display.
		/// </summary>
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static float dpi { get; set; } = 320f;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
