/*
 * Lets code await a WaitForMainThread. GetAwaiter wraps the instruction in a fresh
 * JMainThreadAwaiter. IsCompleted starts false, so OnCompleted stores the continuation and hands
 * it to JScheduler. When Delay is zero or less it is queued with AddMainThreadCommand; otherwise
 * it is passed to Schedule with Delay.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Zensator
{
    public class WaitForMainThread
    {
        public float Delay { get; private set; }

        public WaitForMainThread()
        {
        }

        public WaitForMainThread(float delay)
        {
            Delay = delay;
        }
    }

    public static class JAwaitExtensions
    {
        public static JMainThreadAwaiter GetAwaiter(this WaitForMainThread instruction)
        {
            return new JMainThreadAwaiter { Input = instruction };
        }
    }

    public class JMainThreadAwaiter : INotifyCompletion
    {
        public WaitForMainThread Input;
        private bool _done;
        private Action _continuation;

        public bool IsCompleted => _done;

        public void GetResult()
        {
        }

        public void OnCompleted(Action continuation)
        {
            _continuation = continuation;

            // The flag is set before the continuation runs, so IsCompleted already reads true when
            // the awaiting code resumes.
            if (Input.Delay <= 0)
                JScheduler.Instance.AddMainThreadCommand(() =>
                {
                    _done = true;
                    _continuation();
                });
            else
            {
                JScheduler.Instance.Schedule(Input.Delay, () =>
                {
                    _done = true;
                    _continuation();
                });
            }
        }
    }
}
