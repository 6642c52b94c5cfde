// Stand-in for Unity's SceneManager (Unity is not here): a load, at the end of the frame, runs the builder the host registered under the scene's name.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Load(sceneName, null); }

		/// <summary>Done at the end of the first frame that ends with allowSceneActivation set.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Load(sceneName, new AsyncOperation()); }

		static AsyncOperation Load(string sceneName, AsyncOperation operation)
		{
			if (!EngineHost.scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no builder is registered under that name.");
				return null;
			}
			EngineHost.sceneLoads.Add(new System.Collections.Generic.KeyValuePair<string, AsyncOperation>(sceneName, operation));
			return operation;
		}
	}
}
