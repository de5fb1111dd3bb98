// Part of the Unity engine stand-in: the host API that the player and the tests drive (scenes, frames, main-thread queue).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // Live root objects of the current scene and DontDestroyOnLoad roots, in sibling order.
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static string activeSceneName = string.Empty;
        internal static bool quitRequested;

        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        // Raised at the beginning of each frame.
        public static event Action FrameStarted;

        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        // What SceneManager.LoadSceneAsync does: at the start of the next frame the objects of the current scene that are
        // not DontDestroyOnLoad are destroyed, the scene becomes the active one and its builder runs; then the operation
        // is done. An unknown scene is an error, and null is returned, as in Unity.
        public static AsyncOperation LoadScene(string name)
        {
            if (name == null || !sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
            return operation;
        }

        public static bool QuitRequested
        {
            get { return quitRequested; }
        }

        // Thread-safe: the action runs on the main thread at the next frame.
        public static void Post(Action action)
        {
            if (action != null)
            {
                posted.Enqueue(action);
            }
        }

        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                List<GameObject> live = new List<GameObject>();
                foreach (GameObject go in roots)
                {
                    if (!go.isDestroyed)
                    {
                        live.Add(go);
                    }
                }
                return live;
            }
        }

        // "Root/Child/Grandchild" (a leading '/' is allowed), active or not.
        public static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string trimmed = path.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            string rest = slash < 0 ? string.Empty : trimmed.Substring(slash + 1);
            foreach (GameObject root in RootObjects)
            {
                if (root.name != rootName)
                {
                    continue;
                }
                Transform t = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static void RunFrame(float deltaTime)
        {
            Time.frame++;
            Time.delta = deltaTime;
            Time.now += deltaTime;

            Action started = FrameStarted;
            if (started != null)
            {
                Lifecycle.Guard(started);
            }

            int count = posted.Count;
            Action action;
            while (count-- > 0 && posted.TryDequeue(out action))
            {
                Lifecycle.Guard(action);
            }

            RunPendingLoads();
            // Only Start and Update are sent to scripts each frame. FixedUpdate and LateUpdate,
            // which Unity also calls every frame, are never called here.
            Lifecycle.RunStartsAndUpdates();
            CoroutineRunner.RunFrame();
            Animator.RunFrame(deltaTime);
            ProcessDestroyQueue();
        }

        public static void ApplicationPause(bool paused)
        {
            Lifecycle.Broadcast("OnApplicationPause", paused);
        }

        // As in Unity, the PlayerPrefs are written when the application quits.
        public static void ApplicationQuit()
        {
            Lifecycle.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // Destroys every object and forgets the loaded scene, queues, coroutines, invokes and time, so that a test can
        // start over. Registered scenes stay registered; PlayerPrefs are read again from their file at next use.
        public static void Reset()
        {
            foreach (GameObject root in new List<GameObject>(roots))
            {
                Lifecycle.DestroyNow(root);
            }
            roots.Clear();
            Lifecycle.Clear();
            CoroutineRunner.Clear();
            pendingLoads.Clear();
            destroyQueue.Clear();
            posted = new ConcurrentQueue<Action>();
            activeSceneName = string.Empty;
            quitRequested = false;
            Time.now = 0;
            Time.delta = 0f;
            Time.frame = 0;
            PlayerPrefs.Unload();
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0f, delay)));
        }

        private static void ProcessDestroyQueue()
        {
            bool any = true;
            while (any)
            {
                any = false;
                for (int i = 0; i < destroyQueue.Count; i++)
                {
                    KeyValuePair<Object, double> entry = destroyQueue[i];
                    if (entry.Value <= Time.now)
                    {
                        destroyQueue.RemoveAt(i);
                        i--;
                        any = true;
                        if (!entry.Key.isDestroyed)
                        {
                            Lifecycle.DestroyNow(entry.Key);
                        }
                    }
                }
            }
        }

        private static void RunPendingLoads()
        {
            while (pendingLoads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                foreach (GameObject root in new List<GameObject>(roots))
                {
                    if (!root.dontDestroyOnLoad && !root.isDestroyed)
                    {
                        Lifecycle.DestroyNow(root);
                    }
                }
                activeSceneName = load.Key;
                Action build;
                if (sceneBuilders.TryGetValue(load.Key, out build) && build != null)
                {
                    Lifecycle.Guard(build);
                    // a scene file holds the parts of its inactive objects too, before they wake
                    foreach (Object found in FindObjects(typeof(MonoBehaviour), true))
                    {
                        if (!((MonoBehaviour)found).awoken)
                        {
                            Placeholders.Fill((MonoBehaviour)found);
                        }
                    }
                }
                load.Value.done = true;
            }
        }

        // Live objects of a type: GameObjects and components, in hierarchy order; inactive ones only when asked.
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject root in roots.ToArray())
            {
                Collect(root, type, includeInactive, found);
            }
            return found;
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Object> found)
        {
            if (go.isDestroyed || (!includeInactive && !go.activeSelf))
            {
                return;
            }
            if (type.IsInstanceOfType(go))
            {
                found.Add(go);
            }
            foreach (Component c in go.components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.owner, type, includeInactive, found);
            }
        }
    }
}
