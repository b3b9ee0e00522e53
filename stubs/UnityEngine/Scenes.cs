// Plain stand-in for Unity's engine (UnityEngine.SceneManagement): scenes built by the host's registered builders.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly int index;
        internal SceneData(int index) { this.index = index; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public int buildIndex => data?.index ?? -1;
        public bool isLoaded => data != null && Engine.loaded.Contains(data);
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : Engine.RootsOf(data).ToArray();
    }

    // LoadScene queues; at the start of the next frame the registered builder runs and every object it creates
    // belongs to that scene. Objects created at other times belong to the first loaded scene.
    public static class SceneManager
    {
        public static int sceneCount => Engine.loaded.Count;
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.pendingLoads.Add((sceneBuildIndex, mode));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var s = Engine.loaded.Find(d => d.index == sceneBuildIndex);
            if (s == null) return null;
            Engine.Unload(s);
            return new AsyncOperation();
        }
        public static Scene GetSceneAt(int index) => new Scene(Engine.loaded[index]);
    }
}
