// Stand-in for UnityEngine.Application: an Android player whose data folder is GAME_DATA_DIR (else ./player-data); a URL it
// opens sends the app to the background and back.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isWebPlayer { get { return false; } }

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = "player-data";
				dir = Path.GetFullPath(dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string dir = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

		public static string loadedLevelName { get { return Engine.s_activeScene; } }

		public static void LoadLevel(string name)
		{
			Engine.QueueLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.QueueLoad(name, true);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			Engine.LeaveAndReturn();
		}

		/// <summary>
		/// Only logs here, unlike Unity, where Quit closes the running player.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
		}
	}
}
