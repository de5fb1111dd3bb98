// Part of the Unity engine stand-in: what a coroutine can yield (Coroutine, WaitForSeconds, AsyncOperation ...).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal double resumeTime;
        internal int resumeFrame;
        internal bool finished;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            // Jumps from 0 to 1 when done, unlike Unity, whose progress also reports values in
            // between.
            get { return done ? 1f : 0f; }
        }
    }
}
