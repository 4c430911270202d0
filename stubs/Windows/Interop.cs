// Stand-in for the .NET interop extensions of the Windows Runtime: async info over Task, IBuffer over byte[], streams and files as .NET streams.
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    /// <summary>Async info over a Task; Completed fires once, also when set after completion.</summary>
    internal abstract partial class TaskAsyncInfo : IAsyncInfo
    {
        static int ids_;
        readonly CancellationTokenSource cts_;
        object handler_;
        int fired_;
        internal Task Task { get; private set; }

        protected TaskAsyncInfo(CancellationTokenSource cts) { cts_ = cts; Id = (uint)Interlocked.Increment(ref ids_); }

        internal void Attach(Task task)
        {
            Task = task;
            task.ContinueWith(_ => Fire(), TaskContinuationOptions.ExecuteSynchronously);
        }

        public uint Id { get; }
        public AsyncStatus Status =>
            Task.Status == TaskStatus.RanToCompletion ? AsyncStatus.Completed :
            Task.Status == TaskStatus.Canceled ? AsyncStatus.Canceled :
            Task.Status == TaskStatus.Faulted ? AsyncStatus.Error : AsyncStatus.Started;
        public Exception ErrorCode => Task.Exception?.InnerException;
        public void Cancel() => cts_?.Cancel();
        public void Close() { }

        /// <summary>
        /// Here, setting Completed again just replaces the handler, and a handler set after
        /// completion fires at once. In Windows, Completed may be set only once, and a second
        /// assignment throws InvalidOperationException.
        /// </summary>
        protected object Handler { get => handler_; set { handler_ = value; if (Task.IsCompleted) Fire(); } }
        void Fire()
        {
            var h = handler_;
            if (h != null && Interlocked.Exchange(ref fired_, 1) == 0) Invoke(h, Status);
        }
        protected abstract void Invoke(object handler, AsyncStatus status);

        protected void ThrowIfNotCompleted()
        {
            if (Task.IsFaulted) ExceptionDispatchInfo.Capture(Task.Exception.InnerException).Throw();
            if (Task.IsCanceled) throw new TaskCanceledException(Task);
            if (!Task.IsCompleted) throw new InvalidOperationException("The operation has not completed.");
        }
    }

    internal sealed partial class TaskAsyncAction : TaskAsyncInfo, IAsyncAction
    {
        public TaskAsyncAction(Task task, CancellationTokenSource cts = null) : base(cts) { Attach(task); }
        public AsyncActionCompletedHandler Completed { get => (AsyncActionCompletedHandler)Handler; set => Handler = value; }
        protected override void Invoke(object h, AsyncStatus s) => ((AsyncActionCompletedHandler)h)(this, s);
        public void GetResults() => ThrowIfNotCompleted();
    }

    internal sealed partial class TaskAsyncOperation<T> : TaskAsyncInfo, IAsyncOperation<T>
    {
        public TaskAsyncOperation(Task<T> task, CancellationTokenSource cts = null) : base(cts) { Attach(task); }
        public AsyncOperationCompletedHandler<T> Completed { get => (AsyncOperationCompletedHandler<T>)Handler; set => Handler = value; }
        protected override void Invoke(object h, AsyncStatus s) => ((AsyncOperationCompletedHandler<T>)h)(this, s);
        public T GetResults() { ThrowIfNotCompleted(); return ((Task<T>)Task).Result; }
    }

    internal sealed partial class TaskAsyncOperationWithProgress<T, P> : TaskAsyncInfo, IAsyncOperationWithProgress<T, P>, IProgress<P>
    {
        public TaskAsyncOperationWithProgress(CancellationTokenSource cts) : base(cts) { }
        public AsyncOperationProgressHandler<T, P> Progress { get; set; }
        public AsyncOperationWithProgressCompletedHandler<T, P> Completed { get => (AsyncOperationWithProgressCompletedHandler<T, P>)Handler; set => Handler = value; }
        protected override void Invoke(object h, AsyncStatus s) => ((AsyncOperationWithProgressCompletedHandler<T, P>)h)(this, s);
        public T GetResults() { ThrowIfNotCompleted(); return ((Task<T>)Task).Result; }
        void IProgress<P>.Report(P value) => Progress?.Invoke(this, value);
    }

    public static partial class AsyncInfo
    {
        public static IAsyncAction Run(Func<CancellationToken, Task> taskProvider)
        {
            var cts = new CancellationTokenSource();
            return new TaskAsyncAction(taskProvider(cts.Token), cts);
        }

        public static IAsyncOperation<T> Run<T>(Func<CancellationToken, Task<T>> taskProvider)
        {
            var cts = new CancellationTokenSource();
            return new TaskAsyncOperation<T>(taskProvider(cts.Token), cts);
        }

        public static IAsyncOperationWithProgress<T, P> Run<T, P>(Func<CancellationToken, IProgress<P>, Task<T>> taskProvider)
        {
            var cts = new CancellationTokenSource();
            var op = new TaskAsyncOperationWithProgress<T, P>(cts);
            op.Attach(taskProvider(cts.Token, op));
            return op;
        }

        /// <summary>Runs the work now, on the caller's thread; a throw becomes a failed operation.</summary>
        internal static IAsyncOperation<T> Now<T>(Func<T> work)
        {
            try { return new TaskAsyncOperation<T>(Task.FromResult(work())); }
            catch (Exception e) { return new TaskAsyncOperation<T>(Task.FromException<T>(e)); }
        }

        internal static IAsyncAction Now(Action work)
        {
            try { work(); return new TaskAsyncAction(Task.CompletedTask); }
            catch (Exception e) { return new TaskAsyncAction(Task.FromException(e)); }
        }
    }

    public static partial class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source) => new global::Windows.Storage.Streams.Buffer(source, 0, source.Length, source.Length);
        public static IBuffer AsBuffer(this byte[] source, int offset, int length) => new global::Windows.Storage.Streams.Buffer(source, offset, length, length);

        public static byte[] ToArray(this IBuffer source)
        {
            // This ToArray accepts only the stub's own Buffer and throws InvalidCastException for
            // any other IBuffer. The library version copies from any IBuffer.
            var b = (global::Windows.Storage.Streams.Buffer)source;
            var a = new byte[b.Length];
            Array.Copy(b.Data, b.Offset, a, 0, a.Length);
            return a;
        }
    }
}

namespace System
{
    public static partial class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source) => source.AsTask(CancellationToken.None);

        public static Task AsTask(this IAsyncAction source, CancellationToken cancellationToken)
        {
            cancellationToken.Register(source.Cancel);
            if (source is TaskAsyncAction a) return a.Task;
            var tcs = new TaskCompletionSource<bool>();
            source.Completed = (op, s) => Complete(tcs, s, op, () => { op.GetResults(); return true; });
            return tcs.Task;
        }

        public static Task<T> AsTask<T>(this IAsyncOperation<T> source) => source.AsTask(CancellationToken.None);

        public static Task<T> AsTask<T>(this IAsyncOperation<T> source, CancellationToken cancellationToken)
        {
            cancellationToken.Register(source.Cancel);
            if (source is TaskAsyncOperation<T> a) return (Task<T>)a.Task;
            var tcs = new TaskCompletionSource<T>();
            source.Completed = (op, s) => Complete(tcs, s, op, op.GetResults);
            return tcs.Task;
        }

        public static Task<T> AsTask<T, P>(this IAsyncOperationWithProgress<T, P> source) => source.AsTask(CancellationToken.None);

        public static Task<T> AsTask<T, P>(this IAsyncOperationWithProgress<T, P> source, CancellationToken cancellationToken)
        {
            cancellationToken.Register(source.Cancel);
            if (source is TaskAsyncOperationWithProgress<T, P> a) return (Task<T>)a.Task;
            var tcs = new TaskCompletionSource<T>();
            source.Completed = (op, s) => Complete(tcs, s, op, op.GetResults);
            return tcs.Task;
        }

        static void Complete<T>(TaskCompletionSource<T> tcs, AsyncStatus status, IAsyncInfo info, Func<T> results)
        {
            if (status == AsyncStatus.Canceled) { tcs.TrySetCanceled(); return; }
            if (status == AsyncStatus.Error) { tcs.TrySetException(info.ErrorCode ?? new Exception("The operation failed.")); return; }
            try { tcs.TrySetResult(results()); } catch (Exception e) { tcs.TrySetException(e); }
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => source.AsTask().GetAwaiter();
        public static TaskAwaiter<T> GetAwaiter<T>(this IAsyncOperation<T> source) => source.AsTask().GetAwaiter();
        public static TaskAwaiter<T> GetAwaiter<T, P>(this IAsyncOperationWithProgress<T, P> source) => source.AsTask().GetAwaiter();

        public static IAsyncAction AsAsyncAction(this Task source) => new TaskAsyncAction(source);
        public static IAsyncOperation<T> AsAsyncOperation<T>(this Task<T> source) => new TaskAsyncOperation<T>(source);
    }
}

namespace System.IO
{
    public static partial class WindowsRuntimeStreamExtensions
    {
        /// <summary>
        /// Both conversions only unwrap the stub's RandomAccessStreamOverStream and return its
        /// inner stream with no buffering adapter. Any other stream throws InvalidCastException,
        /// while the library wraps any Windows Runtime stream.
        /// </summary>
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream) => ((RandomAccessStreamOverStream)windowsRuntimeStream).Stream;
        public static Stream AsStream(this IRandomAccessStream windowsRuntimeStream) => ((RandomAccessStreamOverStream)windowsRuntimeStream).Stream;
    }

    public static partial class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForWriteAsync(this IStorageFile windowsRuntimeFile) =>
            Task.FromResult<Stream>(new FileStream(windowsRuntimeFile.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete));
    }
}
