// Part of the Unity engine stand-in: Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        // Lifecycle state, kept by Lifecycle: Awake called, OnEnable called (and not OnDisable since), Start called.
        internal bool awoken;
        internal bool running;
        internal bool started;
        internal bool prefilled;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner == null ? null : owner.transform; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        internal override string GetName()
        {
            return owner == null ? base.GetName() : owner.name;
        }

        internal override void SetName(string value)
        {
            if (owner == null)
            {
                base.SetName(value);
            }
            else
            {
                owner.name = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return owner.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return owner.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return owner.GetComponentInChildren(type, false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            owner.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            owner.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Lifecycle.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            CoroutineRunner.AddInvoke(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            CoroutineRunner.AddInvoke(this, methodName, time, repeatRate);
        }
    }
}
