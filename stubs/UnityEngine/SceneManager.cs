// Part of the Unity engine stand-in: scenes. Loading a scene drops every object not kept by
// DontDestroyOnLoad, builds the named scene through the player's builder, wakes it and raises
// sceneLoaded (after Awake/OnEnable, before Start). Loads happen at the end of the frame.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        string nameField;
        int handle;

        public string name { get { return nameField; } }

        internal static Scene Make(string name, int handle) { return new Scene { nameField = name, handle = handle }; }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle && a.nameField == b.nameField; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static Scene active;
        static int loads;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            active = default(Scene);
            loads = 0;
            sceneLoaded = null;
        }

        internal static Scene SetActive(string name)
        {
            active = Scene.Make(name, ++loads);
            return active;
        }

        internal static void RaiseSceneLoaded(Scene scene)
        {
            UnityAction<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in handlers.GetInvocationList())
            {
                try { h(scene, LoadSceneMode.Single); }
                catch (System.Exception e) { Engine.Log(e); }
            }
        }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.RequestScene(sceneName, operation);
            return operation;
        }
    }
}
