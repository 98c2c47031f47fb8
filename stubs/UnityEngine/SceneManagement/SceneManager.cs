// Stand-in for UnityEngine.SceneManagement.SceneManager: loads scenes from the Engine.AddScene table at the next frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.QueueLoad(sceneName, false);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			string name = Engine.SceneName(sceneBuildIndex);
			if (name == null)
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
			else
				Engine.QueueLoad(name, mode == LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive);
		}

		public static bool UnloadScene(string sceneName)
		{
			return Engine.Unload(sceneName);
		}

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.s_activeScene);
		}
	}
}
