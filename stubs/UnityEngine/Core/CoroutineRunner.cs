// Part of the Unity engine stand-in: coroutines stepped once a frame, and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class CoroutineRunner
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double time;
            public float repeatRate;
            public bool cancelled;
        }

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly Dictionary<Type, PropertyInfo> isDoneProperties = new Dictionary<Type, PropertyInfo>();

        internal static void Clear()
        {
            foreach (Coroutine co in coroutines)
            {
                Finish(co);
            }
            coroutines.Clear();
            invokes.Clear();
        }

        // The first step runs now, as in Unity.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException("routine");
            }
            if (owner.isDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.owner == owner)
            {
                Finish(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && co.routine == routine)
                {
                    Finish(co);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.finished = true;
            co.stack.Clear();
            co.waitingFor = null;
        }

        // Advances the coroutine until it yields something to wait for, or ends. A nested IEnumerator runs first.
        private static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                Wait(co, yielded);
                return;
            }
        }

        private static void Wait(Coroutine co, object yielded)
        {
            // Anything yielded that the checks below don't match, such as null or a
            // WaitForEndOfFrame or WaitForFixedUpdate object, resumes on the next frame here.
            // Unity resumes the latter two at the end of the current frame or after the physics
            // step.
            co.waitingFor = null;
            co.resumeFrame = Time.frame + 1;
            WaitForSeconds seconds = yielded as WaitForSeconds;
            if (seconds != null)
            {
                co.waitingFor = seconds;
                co.resumeTime = Time.now + seconds.seconds;
            }
            else if (yielded is Coroutine || yielded is AsyncOperation || (yielded != null && IsDoneProperty(yielded.GetType()) != null))
            {
                co.waitingFor = yielded;
            }
        }

        // Other yielded objects with a bool isDone (such as WWW) are waited for until isDone.
        private static PropertyInfo IsDoneProperty(Type type)
        {
            // Unity waits one frame for a yielded object of a type it does not handle itself.
            // Polling any public bool isDone until it is true happens only here.
            PropertyInfo property;
            if (!isDoneProperties.TryGetValue(type, out property))
            {
                property = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.PropertyType != typeof(bool))
                {
                    property = null;
                }
                isDoneProperties[type] = property;
            }
            return property;
        }

        private static bool Ready(Coroutine co)
        {
            object waiting = co.waitingFor;
            if (waiting == null)
            {
                return Time.frame >= co.resumeFrame;
            }
            if (waiting is WaitForSeconds)
            {
                return Time.now >= co.resumeTime;
            }
            Coroutine other = waiting as Coroutine;
            if (other != null)
            {
                return other.finished;
            }
            AsyncOperation operation = waiting as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            try
            {
                return (bool)IsDoneProperty(waiting.GetType()).GetValue(waiting, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
        }

        internal static void RunFrame()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished)
                {
                    continue;
                }
                if (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.finished);
            RunInvokes();
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            MethodInfo method = Lifecycle.FindMethod(owner.GetType(), methodName, false);
            if (method == null || method.GetParameters().Length != 0)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            InvokeEntry entry = new InvokeEntry();
            entry.owner = owner;
            entry.method = method;
            entry.time = Time.now + Math.Max(0f, time);
            entry.repeatRate = repeatRate;
            invokes.Add(entry);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry entry in invokes)
            {
                if (ReferenceEquals(entry.owner, owner) && (methodName == null || entry.method.Name == methodName))
                {
                    entry.cancelled = true;
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (entry.cancelled)
                {
                    continue;
                }
                if (entry.owner.isDestroyed)
                {
                    entry.cancelled = true;
                    continue;
                }
                if (Time.now < entry.time)
                {
                    continue;
                }
                if (entry.repeatRate > 0f)
                {
                    entry.time = Math.Max(entry.time + entry.repeatRate, Time.now);
                }
                else
                {
                    entry.cancelled = true;
                }
                Lifecycle.Call(entry.owner, entry.method, null);
            }
            invokes.RemoveAll(entry => entry.cancelled);
        }
    }
}
