// Stand-in for the Unity engine (UnityEngine): UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) over Host.Scenes, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal int buildIndex = -1;
        internal bool isLoaded;
        internal bool building;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        SceneData Data { get { return Engine.SceneByHandle(m_Handle); } }
        public int handle { get { return m_Handle; } }
        public string name { get { return Data?.name; } }
        public int buildIndex { get { return Data?.buildIndex ?? -1; } }
        public bool isLoaded { get { return Data != null && Data.isLoaded; } }
        public bool IsValid() { return Data != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        /// <summary>
        /// Returns the roots whether or not the scene is loaded, and an empty array for an invalid
        /// scene, whereas Unity throws an ArgumentException in both cases.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var result = new List<GameObject>();
            SceneData data = Data;
            foreach (GameObject root in Engine.roots)
            {
                if (data != null && root.m_Scene == data && !root.m_Destroyed)
                {
                    result.Add(root);
                }
            }
            return result.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    // Loads complete at the start of a later frame (Engine.ProcessSceneOps); an async load holds at 0.9 until
    // allowSceneActivation.
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return Engine.scenes.Count; } }
        public static Scene GetSceneAt(int index) { return Engine.ToScene(Engine.scenes[index]); }
        public static Scene GetActiveScene() { return Engine.ToScene(Engine.active); }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Engine.SceneByHandle(scene.handle);
            if (data == null || !data.isLoaded || data == Engine.ddol) return false;
            Engine.active = data;
            return true;
        }

        /// <summary>
        /// Only an exact match on the scene name is found, first among open scenes and then among
        /// pending loads, whereas Unity also accepts the scene's path.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in Engine.scenes)
            {
                if (s.name == name) return Engine.ToScene(s);
            }
            foreach (Engine.SceneOp op in Engine.sceneOps)
            {
                if (!op.unload && op.scene.name == name) return Engine.ToScene(op.scene);
            }
            return default(Scene);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Engine.RequestLoad(NameOf(sceneBuildIndex), mode, false); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName, mode, false); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Engine.RequestLoad(NameOf(sceneBuildIndex), mode, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestLoad(sceneName, mode, true); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(NameOf(sceneBuildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Engine.RequestUnload(Engine.SceneByHandle(scene.handle)); }

        static string NameOf(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < Host.BuildScenes.Count ? Host.BuildScenes[buildIndex] : "#" + buildIndex;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            Engine.Raise(sceneLoaded, d => ((UnityAction<Scene, LoadSceneMode>)d)(scene, mode));
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            Engine.Raise(sceneUnloaded, d => ((UnityAction<Scene>)d)(scene));
        }
    }
}
