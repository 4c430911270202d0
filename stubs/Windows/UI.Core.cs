// Stand-in for Windows.UI.Core's dispatcher: RunAsync runs the action on the UI thread the dispatcher was made on (at once where there is none).
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Core;

namespace Windows.UI.Core
{
    public enum CoreDispatcherPriority { Idle = -2, Low = -1, Normal = 0, High = 1 }

    public delegate void DispatchedHandler();

    public sealed partial class CoreDispatcher
    {
        readonly SynchronizationContext context_;

        /// <summary>Made on the UI thread, whose synchronization context runs the dispatched work.</summary>
        internal CoreDispatcher() { context_ = SynchronizationContext.Current; }

        /// <summary>Queues the action; the operation completes when it has run. A throw also reaches the UI thread, as an unhandled exception.</summary>
        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendOrPostCallback run = _ =>
            {
                try { agileCallback(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); if (context_ != null) throw; }
            };
            if (context_ != null) context_.Post(run, null); else run(null);
            return done.Task.AsAsyncAction();
        }
    }
}

namespace Windows.UI.Xaml
{
    public partial class DependencyObject
    {
        public CoreDispatcher Dispatcher => Window.Current.Dispatcher;
    }
}
