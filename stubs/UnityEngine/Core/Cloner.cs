// Part of the Unity engine stand-in: Instantiate, cloning a GameObject with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 8;

        private static readonly Dictionary<Type, List<FieldInfo>> clonedFieldCache = new Dictionary<Type, List<FieldInfo>>();

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? component.gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                foreach (FieldInfo field in ClonedFields(pair.Key.GetType()))
                {
                    field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), field.GetValue(pair.Value), map, 0));
                }
            }
            clone.name = source.name + "(Clone)";
            if (source.isPrefabStandIn)
            {
                clone.activeSelfValue = true;
            }

            if (Object.IsNull(parent))
            {
                // At the original's world placement; a prefab stand-in, like a prefab asset, at its own local one.
                PlayerLoop.roots.Add(clone);
                if (!source.isPrefabStandIn)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            }
            else
            {
                clone.transform.parentTransform = parent;
                parent.children.Add(clone.transform);
                if (worldPositionStays)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                clone.transform.rotation = rotation.Value;
            }

            Lifecycle.ActivateTree(clone);
            return go != null ? clone : map[component];
        }

        // The serialized fields of the game's scripts; for the engine's own components (UI widgets, renderers ...), whose
        // state Unity serializes natively, every instance field.
        private static List<FieldInfo> ClonedFields(Type type)
        {
            List<FieldInfo> fields;
            if (clonedFieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>(Placeholders.SerializedFields(type));
            for (Type t = type; t != null && t.Assembly == typeof(Object).Assembly; t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                {
                    break;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!fields.Contains(f))
                    {
                        fields.Add(f);
                    }
                }
            }
            clonedFieldCache[type] = fields;
            return fields;
        }

        // Every component is made fresh (its field initializers run) without waking; fields are copied afterwards.
        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.activeSelfValue = source.activeSelfValue;
            clone.isPrefabStandIn = source.isPrefabStandIn;
            clone.transform.CopyPlacementFrom(source.transform);
            map[source] = clone;
            map[source.transform] = clone.transform;

            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                Component copy;
                try
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                    continue;
                }
                copy.owner = clone;
                Behaviour behaviour = copy as Behaviour;
                if (behaviour != null)
                {
                    behaviour.enabledValue = ((Behaviour)c).enabledValue;
                }
                clone.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }

            foreach (Transform child in source.transform.children)
            {
                if (child.owner.isDestroyed)
                {
                    continue;
                }
                GameObject childClone = CloneTree(child.owner, map, pairs);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        // Unity's serialization copy: references into the cloned hierarchy are remapped, others stay; lists and arrays
        // are copied; [Serializable] classes of the game are copied field by field; what Unity does not serialize keeps
        // the fresh component's own value (UnityEvents too: their runtime listeners are not copied).
        private static object CopyValue(object value, object fresh, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null here; Unity fills a null serialized array, list or
            // [Serializable] class field of the game with an empty or default instance, so its
            // clone never holds null there.
            if (value == null)
            {
                return null;
            }
            Object reference = value as Object;
            if ((object)reference != null)
            {
                Object mapped;
                return map.TryGetValue(reference, out mapped) ? mapped : reference;
            }
            Type type = value.GetType();
            if (type.IsValueType || type == typeof(string))
            {
                return value;
            }
            if (depth > MaxDepth)
            {
                return fresh;
            }
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                {
                    return fresh;
                }
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyElement(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    copy.Add(CopyElement(element, map, depth));
                }
                return copy;
            }
            if (IsSerializableClass(type))
            {
                // The copy keeps the value's runtime type; Unity serializes such a field by its
                // declared type, so a subclass instance there comes back as the base class.
                object copy = fresh != null && fresh.GetType() == type ? fresh : NewInstance(type);
                if (copy == null)
                {
                    return fresh;
                }
                foreach (FieldInfo field in Placeholders.SerializedFields(type))
                {
                    field.SetValue(copy, CopyValue(field.GetValue(value), field.GetValue(copy), map, depth + 1));
                }
                return copy;
            }
            return fresh;
        }

        private static object CopyElement(object element, Dictionary<Object, Object> map, int depth)
        {
            // An inner array is copied and an inner list is passed on shared with the original;
            // Unity serializes neither nested arrays nor nested lists.
            if (element == null || element is Object || element.GetType().IsValueType || element is string
                || element is Array || IsSerializableClass(element.GetType()))
            {
                return CopyValue(element, null, map, depth + 1);
            }
            return element;
        }

        private static bool IsSerializableClass(Type type)
        {
            if (!type.IsClass || !type.IsSerializable || typeof(Delegate).IsAssignableFrom(type)
                || type.Assembly == typeof(object).Assembly || (type.Namespace ?? string.Empty).StartsWith("System"))
            {
                return false;
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.FullName == "UnityEngine.Events.UnityEventBase")
                {
                    return false;
                }
            }
            return true;
        }

        private static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (Exception)
            {
                try
                {
                    return FormatterServices.GetUninitializedObject(type);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
