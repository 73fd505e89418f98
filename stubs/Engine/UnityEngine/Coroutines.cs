// Stand-in for Unity (UnityEngine): coroutines with yield null, WaitForSeconds (scaled time), WaitUntil, nesting.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waited;
        internal int frame;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        // Runs at once up to the first yield, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null.");
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            running.Add(c);
            Run(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && ReferenceEquals(c.owner, owner))
                Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = running.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(running[i].owner, owner))
                {
                    running[i].done = true;
                    running.RemoveAt(i);
                }
            }
        }

        internal static void Clear() => running.Clear();

        // One pass per frame; a coroutine that yielded during this frame waits for the next one.
        internal static void Step()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.frame == Time.frameCount)
                    continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    continue;
                }
                if (ready)
                    Run(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds w:
                    c.waited += Time.deltaTime;
                    return c.waited >= w.seconds - 1e-5f;
                case WaitUntil u:
                    return u.predicate();
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        static void Run(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator it = c.stack.Peek();
                bool more;
                try
                {
                    more = it.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        Finish(c);
                    continue;
                }
                if (it.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = it.Current;
                c.waited = 0;
                c.frame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }
    }
}
