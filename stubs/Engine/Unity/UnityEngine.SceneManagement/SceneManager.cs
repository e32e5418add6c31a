// Stand-in for Unity's UnityEngine.SceneManagement: the list of loaded scenes. The game's scenes are
// not in the source, so a scene loads empty; its root objects are those made while it is active.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal SceneData data;

        public string name
        {
            get { return data?.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.loaded; }
        }

        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return GameObject.all.Where(go => go.scene.data == d && go.transform.parent == null).ToArray();
        }
    }

    internal class SceneData
    {
        internal string name;
        internal bool loaded = true;
    }

    public static class SceneManager
    {
        private static readonly List<SceneData> scenes = new List<SceneData> { new SceneData { name = "Main" } };
        private static SceneData active = scenes[0];
        internal static readonly Scene dontDestroyOnLoad = new Scene { data = new SceneData { name = "DontDestroyOnLoad" } };

        public static int sceneCount
        {
            get { return scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { data = active };
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene { data = scenes[index] };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { data = scenes.FirstOrDefault(s => s.name == name) };
        }

        /// <summary>
        /// The load finishes before the call returns, and in Single mode the old scenes are already
        /// unloaded; Unity does both over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var data = new SceneData { name = sceneName };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in scenes.ToList())
                {
                    Unload(s);
                }
                active = data;
            }
            scenes.Add(data);
            return new AsyncOperation(true);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        /// <summary>
        /// Any listed scene is unloaded here, even the active or last one, whereas Unity refuses to
        /// unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !scenes.Contains(scene.data))
            {
                return null;
            }
            Unload(scene.data);
            return new AsyncOperation(true);
        }

        private static void Unload(SceneData data)
        {
            foreach (var go in new Scene { data = data }.GetRootGameObjects())
            {
                Object.Destroy(go);
            }
            data.loaded = false;
            scenes.Remove(data);
        }
    }
}
