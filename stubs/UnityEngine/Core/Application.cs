// Stand-in for UnityEngine.Application: platform, paths, OpenURL (to the console), Quit (ends the loop), log event.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "DefaultCompany";
		public static string version { get; set; } = "1.0";
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Unity's player uses a folder named after the executable with a _Data suffix; this stub
		/// uses Data under the base directory.
		/// </summary>
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		/// <summary>
		/// Unity gives a company and product folder inside the temporary folder; this stub returns
		/// the temporary folder itself.
		/// </summary>
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }

		// A folder under the user's data folder; the environment variable UNITY_PERSISTENT_DATA overrides it.
		public static string persistentDataPath
		{
			get
			{
				string path = PersistentDataFolder;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The same folder, not made yet (PlayerPrefs makes it when it saves).
		internal static string PersistentDataFolder
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
				return string.IsNullOrEmpty(path)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", companyName, productName)
					: path;
			}
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		public static void Quit()
		{
			PlayerLoop.SendToAll(m => m.OnApplicationQuit, null);
			PlayerPrefs.SaveIfLoaded();
			PlayerLoop.QuitRequested = true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}
	}
}
