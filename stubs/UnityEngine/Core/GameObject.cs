// Part of the Unity engine stand-in: GameObject with components, activity and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;

        // A blank stand-in for an unwired prefab (see Placeholders): GetComponent adds a missing concrete component.
        // Copied to clones made by Instantiate.
        internal bool isPrefabStandIn;

        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        // Makes a GameObject; a root object of the current scene when asRoot is set.
        internal GameObject(string name, bool asRoot)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while Unity gives a new GameObject a
            // plain Transform.
            transformComponent = new RectTransform();
            transformComponent.owner = this;
            components.Add(transformComponent);
            if (asRoot)
            {
                PlayerLoop.roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted as a tag, and null becomes Untagged. Unity throws when the
            // tag is not defined in its tag list.
            set { tagValue = value ?? "Untagged"; }
        }

        /// <summary>
        /// Any int is stored as the layer, while Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            return tagValue == tag;
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                {
                    if (!t.owner.activeSelfValue)
                    {
                        return false;
                    }
                }
                return !isDestroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Lifecycle.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return c;
                }
            }
            if (isPrefabStandIn && !isDestroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // a prefab's script has its parts whether or not it is awake yet
                Component added = AddComponent(type);
                if (added is MonoBehaviour && !added.awoken)
                {
                    Placeholders.Fill((MonoBehaviour)added);
                }
                return added;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && !c.isDestroyed)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(this, type, includeInactive, found, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(this, typeof(T), includeInactive, found, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)(object)found[i];
            }
            return result;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
            {
                if (!t.owner.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.owner.components)
                {
                    if (c is T && !c.isDestroyed)
                    {
                        return (T)(object)c;
                    }
                }
            }
            return default(T);
        }

        private static bool Collect(GameObject go, Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    found.Add(c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transformComponent.children)
            {
                if (Collect(child.owner, type, includeInactive, found, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Lifecycle.SendMessage(this, methodName, value, options);
        }
    }
}
