// Stand-in for the Windows Runtime's app host: Application started from the command line on a UI thread of its own, the Window, activation and suspension.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Storage;
using Windows.Storage.Pickers.Provider;
using Windows.UI.ApplicationSettings;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace Windows.UI.Xaml
{
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);
    public delegate void SuspendingEventHandler(object sender, SuspendingEventArgs e);

    public sealed partial class ApplicationInitializationCallbackParams { }

    public partial class Application
    {
        /// <summary>What the last app of this process became: it gives the next one its PreviousExecutionState.</summary>
        static ApplicationExecutionState _state = ApplicationExecutionState.NotRunning;
        UiThread _ui;

        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public event SuspendingEventHandler Suspending;

        protected virtual void OnLaunched(LaunchActivatedEventArgs args) { }
        protected virtual void OnActivated(IActivatedEventArgs args) { }
        protected virtual void OnFileOpenPickerActivated(FileOpenPickerActivatedEventArgs args) { }

        public static void Start(ApplicationInitializationCallback callback) =>
            Start(callback, Environment.GetCommandLineArgs().Skip(1).ToArray());

        /// <summary>
        /// Creates the app on a new UI thread and activates it from the command line: no argument is
        /// a launch, "--file-open-picker [.type ...]" a file open picker activation, any other
        /// argument a protocol activation with that URI. Returns when the UI thread has no work
        /// left (posted callbacks, async void methods); an exception that none caught is rethrown.
        /// A previous app of this process counts as closed by the user, or terminated if suspended.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback, params string[] args)
        {
            var previous = _state == ApplicationExecutionState.Running ? ApplicationExecutionState.ClosedByUser
                : _state == ApplicationExecutionState.Suspended ? ApplicationExecutionState.Terminated : _state;
            _state = ApplicationExecutionState.Running;
            var ui = new UiThread();
            ui.Post(_ =>
            {
                Window.Current.Open(new CoreDispatcher());
                SettingsPane.GetForCurrentView().Open();
                callback(new ApplicationInitializationCallbackParams());
                Current._ui = ui;
                if (args.Length == 0)
                    Current.OnLaunched(new LaunchActivatedEventArgs(previous));
                else if (args[0] == "--file-open-picker")
                    Current.OnFileOpenPickerActivated(new FileOpenPickerActivatedEventArgs(previous, args.Skip(1).DefaultIfEmpty("*").ToList()));
                else
                    Current.OnActivated(new ProtocolActivatedEventArgs(previous, new Uri(args[0])));
            }, null);
            ui.WaitIdle();
        }

        /// <summary>Stand-in host: the user leaves the app. Suspending is raised on its UI thread and its deferrals are awaited.</summary>
        public static void Suspend()
        {
            var app = Current;
            var operation = new SuspendingOperation();
            app._ui.Post(_ => app.Suspending?.Invoke(app, new SuspendingEventArgs(operation)), null);
            app._ui.WaitIdle();
            SpinWait.SpinUntil(() => operation.Deferrals == 0);
            _state = ApplicationExecutionState.Suspended;
        }
    }

    /// <summary>
    /// The app's UI thread: runs posted callbacks one at a time, with itself as the synchronization
    /// context, and counts them with the async void methods started on it.
    /// </summary>
    sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Tuple<SendOrPostCallback, object>> _queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
        readonly object _lock = new object();
        int _pending;
        ExceptionDispatchInfo _error;

        public UiThread()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in _queue.GetConsumingEnumerable())
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("Unhandled exception: " + ex);
                        lock (_lock) _error = _error ?? ExceptionDispatchInfo.Capture(ex);
                    }
                    OperationCompleted();
                }
            }) { IsBackground = true, Name = "UI" }.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            OperationStarted();
            _queue.Add(Tuple.Create(d, state));
        }

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() { lock (_lock) _pending++; }
        public override void OperationCompleted() { lock (_lock) if (--_pending == 0) Monitor.PulseAll(_lock); }

        public void WaitIdle()
        {
            ExceptionDispatchInfo error;
            lock (_lock)
            {
                while (_pending > 0) Monitor.Wait(_lock);
                error = _error;
                _error = null;
            }
            error?.Throw();
        }
    }

    /// <summary>The one window of the app: setting Content prints the type of the page it shows.</summary>
    public sealed partial class Window
    {
        object _content;
        internal readonly List<Popup> OpenPopups = new List<Popup>();

        public CoreDispatcher Dispatcher { get; private set; }

        public object Content
        {
            get => _content;
            set
            {
                FrameworkElement.SetLoaded(_content, false);
                _content = value;
                object page = value is Frame frame ? frame.Content : value;
                Console.WriteLine(page?.GetType().FullName);
                FrameworkElement.SetLoaded(value, true);
            }
        }

        public void Activate() { }

        /// <summary>A new app gets the window empty.</summary>
        internal void Open(CoreDispatcher dispatcher)
        {
            _content = null;
            OpenPopups.Clear();
            Dispatcher = dispatcher;
        }
    }
}

namespace Windows.ApplicationModel
{
    public sealed partial class SuspendingEventArgs
    {
        internal SuspendingEventArgs(SuspendingOperation operation) { SuspendingOperation = operation; }
        public SuspendingOperation SuspendingOperation { get; }
    }

    public sealed partial class SuspendingOperation
    {
        internal int Deferrals;
        public DateTimeOffset Deadline { get; } = DateTimeOffset.Now.AddSeconds(5);
        public SuspendingDeferral GetDeferral()
        {
            Interlocked.Increment(ref Deferrals);
            return new SuspendingDeferral(this);
        }
    }

    public sealed partial class SuspendingDeferral
    {
        SuspendingOperation _operation;
        internal SuspendingDeferral(SuspendingOperation operation) { _operation = operation; }
        public void Complete()
        {
            var operation = Interlocked.Exchange(ref _operation, null);
            if (operation != null) Interlocked.Decrement(ref operation.Deferrals);
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public enum ActivationKind { Launch = 0, Protocol = 4, FileOpenPicker = 5 }
    public enum ApplicationExecutionState { NotRunning = 0, Running = 1, Suspended = 2, Terminated = 3, ClosedByUser = 4 }

    public partial interface IActivatedEventArgs
    {
        ActivationKind Kind { get; }
        ApplicationExecutionState PreviousExecutionState { get; }
    }

    public sealed partial class LaunchActivatedEventArgs : IActivatedEventArgs
    {
        internal LaunchActivatedEventArgs(ApplicationExecutionState previous) { PreviousExecutionState = previous; }
        public ActivationKind Kind => ActivationKind.Launch;
        public ApplicationExecutionState PreviousExecutionState { get; }
    }

    public sealed partial class ProtocolActivatedEventArgs : IActivatedEventArgs
    {
        internal ProtocolActivatedEventArgs(ApplicationExecutionState previous, Uri uri) { PreviousExecutionState = previous; Uri = uri; }
        public ActivationKind Kind => ActivationKind.Protocol;
        public ApplicationExecutionState PreviousExecutionState { get; }
        public Uri Uri { get; }
    }

    public sealed partial class FileOpenPickerActivatedEventArgs : IActivatedEventArgs
    {
        internal FileOpenPickerActivatedEventArgs(ApplicationExecutionState previous, IReadOnlyList<string> allowedFileTypes)
        {
            PreviousExecutionState = previous;
            FileOpenPickerUI = new FileOpenPickerUI(allowedFileTypes);
        }
        public ActivationKind Kind => ActivationKind.FileOpenPicker;
        public ApplicationExecutionState PreviousExecutionState { get; }
        public FileOpenPickerUI FileOpenPickerUI { get; }
    }
}

namespace Windows.Storage.Pickers.Provider
{
    public enum AddFileResult { Added = 0, AlreadyAdded = 1, NotAllowed = 2, Unavailable = 3 }

    /// <summary>The picker of the calling app: it keeps the files that the app adds for it, by id.</summary>
    public sealed partial class FileOpenPickerUI
    {
        readonly Dictionary<string, IStorageFile> _files = new Dictionary<string, IStorageFile>();

        internal FileOpenPickerUI(IReadOnlyList<string> allowedFileTypes) { AllowedFileTypes = allowedFileTypes; }

        public IReadOnlyList<string> AllowedFileTypes { get; }

        public AddFileResult AddFile(string id, IStorageFile file)
        {
            if (_files.ContainsKey(id)) return AddFileResult.AlreadyAdded;
            if (!AllowedFileTypes.Contains("*") && !AllowedFileTypes.Contains(global::System.IO.Path.GetExtension(file.Path))) return AddFileResult.NotAllowed;
            _files[id] = file;
            return AddFileResult.Added;
        }

        public bool ContainsFile(string id) => _files.ContainsKey(id);
    }
}
