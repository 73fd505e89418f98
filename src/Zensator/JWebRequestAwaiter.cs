using System;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.Networking;

namespace Zensator
{
    /// <summary>
    /// Awaiter that lets `await` be used on an AsyncOperation, resuming the caller from the
    /// operation's completed event.
    /// </summary>
    public abstract class AsyncOperationAwaiter<TOperation> : INotifyCompletion where TOperation : AsyncOperation
    {
        protected TOperation asyncOp;
        private Action continuation;

        protected AsyncOperationAwaiter(TOperation asyncOp)
        {
            this.asyncOp = asyncOp;
            asyncOp.completed += OnRequestCompleted;
        }

        public bool IsCompleted { get { return asyncOp.isDone; } }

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
    /// Awaiter for a UnityWebRequestAsyncOperation.
    /// </summary>
    public class UnityWebRequestAwaiter : AsyncOperationAwaiter<UnityWebRequestAsyncOperation>
    {
        public UnityWebRequestAwaiter(UnityWebRequestAsyncOperation asyncOp) : base(asyncOp) {}

        /// <summary>
        /// Returns nothing, so the response is read from the UnityWebRequest itself after the
        /// await.
        /// </summary>
        public void GetResult() {}
    }

    /// <summary>
    /// Awaiter for Resources.LoadAsync; the await gives the loaded asset.
    /// </summary>
    public class ResourceRequestAwaiter : AsyncOperationAwaiter<ResourceRequest>
    {
        public ResourceRequestAwaiter(ResourceRequest asyncOp) : base(asyncOp) {}

        public UnityEngine.Object GetResult()
        {
            return asyncOp.asset;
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
