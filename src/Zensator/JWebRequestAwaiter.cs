using System;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.Networking;

namespace Zensator
{
    /// <summary>
    /// Awaiter that lets `await` be used on a UnityWebRequestAsyncOperation, resuming the caller
    /// from the operation's completed event.
    /// </summary>
    public class UnityWebRequestAwaiter : INotifyCompletion
    {
        private UnityWebRequestAsyncOperation asyncOp;
        private Action continuation;

        public UnityWebRequestAwaiter(UnityWebRequestAsyncOperation asyncOp)
        {
            this.asyncOp = asyncOp;
            asyncOp.completed += OnRequestCompleted;
        }

        public bool IsCompleted { get { return asyncOp.isDone; } }

        /// <summary>
        /// Returns nothing, so the response is read from the UnityWebRequest itself after the
        /// await.
        /// </summary>
        public void GetResult() {}

        public void OnCompleted(Action continuation)
        {
            this.continuation = continuation;
        }

        private void OnRequestCompleted(AsyncOperation obj)
        {
            continuation();
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// This extension is what makes `await request.SendWebRequest()` compile.
        /// </summary>
        public static UnityWebRequestAwaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOp)
        {
            return new UnityWebRequestAwaiter(asyncOp);
        }
    }
}
