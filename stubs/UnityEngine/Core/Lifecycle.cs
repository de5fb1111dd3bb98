// Part of the Unity engine stand-in: MonoBehaviour messages called by reflection, activation, AddComponent and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Sends the MonoBehaviour messages by reflection. AddComponent creates a component, and
    /// Activate sends Awake once and then OnEnable when the component's object is active in the
    /// hierarchy. Enabled and activation changes send OnEnable or OnDisable across whole subtrees.
    /// Woken scripts are kept in wake order in a shared list: each frame, RunStartsAndUpdates sends
    /// Start once, then Update, then drops destroyed scripts from the list. Method lookups are
    /// cached per type and name, and messages go through Call, so an exception thrown by a script
    /// is logged rather than escaping. DestroyNow sends OnDisable and OnDestroy, marks the object
    /// destroyed and stops its coroutines and invokes.
    /// </summary>
    internal static class Lifecycle
    {
        private const BindingFlags MessageFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Every awoken MonoBehaviour that is not destroyed, in the order they woke.
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache =
            new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static void Clear()
        {
            behaviours.Clear();
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // A method of that name declared on the script or its bases (any access), taking no parameter or one.
        internal static MethodInfo FindMethod(Type type, string name, bool preferOneParameter)
        {
            Dictionary<string, MethodInfo> methods;
            if (!methodCache.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                methodCache[type] = methods;
            }
            string key = preferOneParameter ? name + "/1" : name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo other = null;
                foreach (MethodInfo m in t.GetMethods(MessageFlags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == (preferOneParameter ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
                    if (count <= 1 && other == null)
                    {
                        other = m;
                    }
                }
                if (found == null)
                {
                    found = other;
                }
            }
            methods[key] = found;
            return found;
        }

        internal static object Call(Component target, MethodInfo method, object argument)
        {
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        private static object Message(MonoBehaviour target, string name)
        {
            MethodInfo method = FindMethod(target.GetType(), name, false);
            return method == null ? null : Call(target, method, null);
        }

        internal static Component AddComponent(GameObject go, Type type, bool wake)
        {
            if (type == null)
            {
                throw new ArgumentNullException("componentType");
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface
                || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
            {
                Debug.LogError("AddComponent asking for invalid type " + type.FullName + " on '" + go.name + "'");
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && !HasComponent(go, required))
                    {
                        AddComponent(go, required, wake);
                    }
                }
            }
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            component.owner = go;
            go.components.Add(component);
            if (wake && go.activeInHierarchy)
            {
                Activate(component);
            }
            return component;
        }

        private static bool HasComponent(GameObject go, Type type)
        {
            foreach (Component c in go.components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return true;
                }
            }
            return false;
        }

        // Awake (after the placeholders are filled) the first time, then OnEnable when enabled.
        internal static void Activate(Component component)
        {
            if (component.isDestroyed)
            {
                return;
            }
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb == null)
            {
                component.awoken = true;
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                if (!mb.prefilled)
                {
                    mb.prefilled = true;
                    // Unity leaves an unassigned serialized object reference equal to null, but
                    // this stub first gives every such field that is still null a blank
                    // placeholder object, so a script can find an object where Unity would give
                    // none.
                    Placeholders.Fill(mb);
                }
                behaviours.Add(mb);
                Message(mb, "Awake");
                if (mb.isDestroyed || !mb.owner.activeInHierarchy)
                {
                    return;
                }
            }
            if (mb.enabledValue && !mb.running)
            {
                mb.running = true;
                Message(mb, "OnEnable");
            }
        }

        internal static void Deactivate(Component component)
        {
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null && mb.running)
            {
                mb.running = false;
                Message(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour.owner == null || behaviour.isDestroyed || !behaviour.owner.activeInHierarchy)
            {
                return;
            }
            if (behaviour.enabledValue)
            {
                Activate(behaviour);
            }
            else
            {
                Deactivate(behaviour);
            }
        }

        // Called after activeSelf or the parent of go changed.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            if (now)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            PrefillTree(go);
            ActivateTreeNow(go);
        }

        // As a scene's serialized fields exist before any Awake, the placeholders of every script of a tree that
        // becomes active (its inactive parts too) are made before any of them wakes.
        private static void PrefillTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.awoken && !mb.isDestroyed && !mb.prefilled)
                {
                    mb.prefilled = true;
                    Placeholders.Fill(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                PrefillTree(child.owner);
            }
        }

        private static void ActivateTreeNow(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.activeSelfValue)
                {
                    ActivateTreeNow(child.owner);
                }
            }
        }

        // OnDisable for the running scripts of the subtree; their coroutines stop, as in Unity.
        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Deactivate(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    CoroutineRunner.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DeactivateTree(child.owner);
            }
        }

        internal static void RunStartsAndUpdates()
        {
            MonoBehaviour[] current = behaviours.ToArray();
            foreach (MonoBehaviour mb in current)
            {
                if (mb.running && !mb.started && !mb.isDestroyed)
                {
                    mb.started = true;
                    IEnumerator routine = Message(mb, "Start") as IEnumerator;
                    if (routine != null && !mb.isDestroyed)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            foreach (MonoBehaviour mb in current)
            {
                if (mb.running && mb.started && !mb.isDestroyed)
                {
                    // Update is the only per-frame message sent here; Unity also sends FixedUpdate
                    // and LateUpdate, which this loop does not call.
                    Message(mb, "Update");
                }
            }
            behaviours.RemoveAll(mb => mb.isDestroyed);
        }

        // Sends a host message (OnApplicationPause, OnApplicationQuit) to the scripts of active objects.
        internal static void Broadcast(string name, object argument)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.isDestroyed || !mb.owner.activeInHierarchy)
                {
                    continue;
                }
                MethodInfo method = FindMethod(mb.GetType(), name, argument != null);
                if (method != null)
                {
                    Call(mb, method, argument);
                }
            }
        }

        internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.isDestroyed)
                {
                    continue;
                }
                MethodInfo method = FindMethod(c.GetType(), methodName, value != null);
                if (method != null)
                {
                    received = true;
                    Call(c, method, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Transform transform = obj as Transform;
            if (transform != null)
            {
                Debug.LogError("Can't destroy Transform component of '" + transform.name
                    + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                Deactivate(component);
                MonoBehaviour mb = component as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    Message(mb, "OnDestroy");
                }
                MarkDestroyed(component);
                component.owner.components.Remove(component);
                return;
            }
            obj.isDestroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                DeactivateTree(go);
            }
            SendOnDestroy(go);
            MarkDestroyed(go);
            Transform parent = go.transform.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            else
            {
                PlayerLoop.roots.Remove(go);
            }
        }

        private static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !mb.isDestroyed)
                {
                    Message(mb, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SendOnDestroy(child.owner);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.owner);
            }
            foreach (Component c in go.components)
            {
                MarkDestroyed(c);
            }
            go.isDestroyed = true;
        }

        private static void MarkDestroyed(Component c)
        {
            c.isDestroyed = true;
            c.running = false;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                CoroutineRunner.StopAll(mb);
                CoroutineRunner.CancelInvoke(mb, null);
            }
        }
    }
}
