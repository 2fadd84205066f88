// Stand-in for the Unity engine (not Unity itself): scene loading by the names the host registers.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Switches at the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError($"[SceneManager] Scene '{sceneName}' tidak terdaftar.");
                return;
            }
            Engine.RequestScene(sceneName);
        }

        /// <summary>Null for an unknown name; the switch waits for allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError($"[SceneManager] Scene '{sceneName}' tidak terdaftar.");
                return null;
            }
            return Engine.RequestSceneAsync(sceneName);
        }
    }
}
