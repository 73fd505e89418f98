/*
 * Records the Unity main thread's id and SynchronizationContext once, before the first scene
 * loads. Other code can then check which thread it runs on or post work back to that context.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Zensator
{
    public static class JUnityContextUtil
    {
        //https://stackoverflow.com/questions/31081231/async-and-await-with-unity

        public static int UnityThreadId { get; private set; }

        public static SynchronizationContext UnitySynchronizationContext { get; private set; }

        //유니티 api 쓰려면 유니티 thread 에서 실행시켜야 되서 context 불러와야됨
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Install()
        {
            UnitySynchronizationContext = SynchronizationContext.Current;
            UnityThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }
}
