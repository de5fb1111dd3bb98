// Part of the Unity engine stand-in: AndroidJavaObject and AndroidJavaClass, a plain stand-in of a device without Java: every call answers the default value of its type (a Java object: a blank one, whose calls answer defaults too).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        internal string className { get; private set; }

        private T Answer<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className) : default(T);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return Answer<FieldType>();
        }

        public void Set<FieldType>(string fieldName, FieldType val)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Answer<FieldType>();
        }

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>();
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>();
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
