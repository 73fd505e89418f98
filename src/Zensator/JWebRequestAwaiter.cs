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
            // An operation that was already done when awaited resumed at once and left no continuation.
            continuation?.Invoke();
        }
    }

    /// <summary>
    /// Awaiter for Resources.LoadAsync; the await gives the loaded asset.
    /// </summary>
    public class ResourceRequestAwaiter : INotifyCompletion
    {
        private ResourceRequest asyncOp;
        private Action continuation;

        public ResourceRequestAwaiter(ResourceRequest asyncOp)
        {
            this.asyncOp = asyncOp;
            asyncOp.completed += OnRequestCompleted;
        }

        public bool IsCompleted { get { return asyncOp.isDone; } }

        public UnityEngine.Object GetResult()
        {
            return asyncOp.asset;
        }

        public void OnCompleted(Action continuation)
        {
            this.continuation = continuation;
        }

        private void OnRequestCompleted(AsyncOperation obj)
        {
            // Null when the request was already done at the await, which then went on at once.
            continuation?.Invoke();
        }
    }

    public static class ExtensionMethods
    {
        public static ResourceRequestAwaiter GetAwaiter(this ResourceRequest asyncOp)
        {
            return new ResourceRequestAwaiter(asyncOp);
        }

        /// <summary>
        /// This extension is what makes `await request.SendWebRequest()` compile.
        /// </summary>
        public static UnityWebRequestAwaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOp)
        {
            return new UnityWebRequestAwaiter(asyncOp);
        }
    }
}
