// Stand-in for the Unity engine (headless): Application (data folder, platform, OpenURL recorded and printed).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum SystemLanguage { English = 10, Unknown = 42 }

	public static class Application
	{
		public static readonly List<string> openedURLs = new List<string>();
		public static bool quitRequested { get; private set; }
		public static string persistentDataPath
		{
			get
			{
				// Unity picks a per-platform folder; this stub uses an environment variable or a
				// folder in the user's home, and creates it on each read.
				string p = Environment.GetEnvironmentVariable("DIGBY_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".digby");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string temporaryCachePath => Path.GetTempPath();
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isMobilePlatform => false;
		public static bool isFocused => true;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string version => "1.0";
		public static string productName => "Digby";
		public static string companyName => "Digby";
		public static string identifier => "com.digby.game";
		public static string unityVersion => "5.6.0f3";
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Unity opens the URL; this stub only records it in openedURLs and prints it.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); Console.WriteLine("OpenURL " + url); }
		public static void Quit() => quitRequested = true;
		internal static void Reset() { openedURLs.Clear(); quitRequested = false; }
	}
}
