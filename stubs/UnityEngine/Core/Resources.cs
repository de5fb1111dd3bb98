// Part of the Unity engine stand-in: Resources (blank assets; FindObjectsOfTypeAll over every live object).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // Gives a blank asset of that type named after the path's last part (a GameObject: a prefab stand-in).
        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = path == null ? string.Empty : path.Substring(path.LastIndexOf('/') + 1);
            return Placeholders.CreateBlankAsset(systemTypeInstance, name);
        }

        // Active and inactive objects alike.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in PlayerLoop.FindObjects(typeof(T), true))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }
    }
}
