// Part of the Unity engine stand-in: blank placeholders for serialized reference fields that no scene or prefab wired.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private const int MaxDepth = 6;
        private const BindingFlags FieldFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The script types whose placeholders are being made, outermost first.
        private static readonly List<Type> creating = new List<Type>();
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // The fields Unity serializes: public, or [SerializeField]; not static, readonly, const or [NonSerialized];
        // declared on the type or its bases, down to the engine's own classes.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (fieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    {
                        fields.Add(f);
                    }
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        // Called just before the script's Awake: every serialized reference field still null gets a blank placeholder.
        internal static void Fill(MonoBehaviour mb)
        {
            creating.Add(mb.GetType());
            try
            {
                foreach (FieldInfo field in SerializedFields(mb.GetType()))
                {
                    Type type = field.FieldType;
                    if (field.GetValue(mb) != null)
                    {
                        continue;
                    }
                    if (type.IsArray || typeof(System.Collections.IList).IsAssignableFrom(type))
                    {
                        // serialized arrays and lists are empty, never null
                        field.SetValue(mb, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
                        continue;
                    }
                    if (!typeof(Object).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    Object value = Create(mb, field.Name, type);
                    if ((object)value != null)
                    {
                        field.SetValue(mb, value);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                creating.RemoveAt(creating.Count - 1);
            }
        }

        private static Object Create(MonoBehaviour mb, string fieldName, Type type)
        {
            if (type == typeof(GameObject))
            {
                // A prefab stand-in: inactive (a prefab is not shown), adds what GetComponent asks of it.
                GameObject prefab = new GameObject(fieldName, false);
                prefab.activeSelfValue = false;
                prefab.isPrefabStandIn = true;
                prefab.transform.SetParent(mb.transform, false);
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
                    || creating.Count > MaxDepth || creating.Contains(type))
                {
                    return null;
                }
                GameObject holder = new GameObject(fieldName, false);
                holder.transform.SetParent(mb.transform, false);
                Component part = holder.AddComponent(type);
                if (part is MonoBehaviour && !part.awoken)
                {
                    // not awake (its owner is inactive): it has its own parts already, as a part of a prefab has
                    Fill((MonoBehaviour)part);
                }
                return part;
            }
            return CreateBlankAsset(type, fieldName);
        }

        // A blank asset of the type (a GameObject: an inactive prefab stand-in outside the scene), named as given.
        internal static Object CreateBlankAsset(Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = new GameObject(name, false);
                prefab.activeSelfValue = false;
                prefab.isPrefabStandIn = true;
                return type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
            }
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            try
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
