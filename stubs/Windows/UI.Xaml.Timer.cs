// Stand-in for Windows.UI.Xaml.DispatcherTimer: ticks come from a System.Threading.Timer, one at a time.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Windows.UI.Xaml
{
    public partial class DispatcherTimer
    {
        // A started timer stays alive while it runs, as the dispatcher keeps it in Windows.
        static readonly HashSet<DispatcherTimer> running_ = new HashSet<DispatcherTimer>();
        readonly object lock_ = new object();
        Timer timer_;
        TimeSpan interval_;

        public TimeSpan Interval
        {
            get => interval_;
            set { lock (lock_) { interval_ = value; timer_?.Change(Period, Timeout.InfiniteTimeSpan); } }
        }

        public bool IsEnabled { get; private set; }

        public event EventHandler<object> Tick;

        TimeSpan Period => interval_ > TimeSpan.FromMilliseconds(1) ? interval_ : TimeSpan.FromMilliseconds(1);

        public void Start()
        {
            lock (lock_)
            {
                timer_?.Dispose();
                Timer t = null;
                t = new Timer(_ => OnTick(t), null, Timeout.Infinite, Timeout.Infinite);
                timer_ = t;
                IsEnabled = true;
                lock (running_) running_.Add(this);
                t.Change(Period, Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (lock_)
            {
                timer_?.Dispose();
                timer_ = null;
                IsEnabled = false;
                lock (running_) running_.Remove(this);
            }
        }

        /// <summary>The next tick is armed only after this one's handlers return.</summary>
        void OnTick(Timer t)
        {
            if (timer_ != t) return;
            Tick?.Invoke(this, null);
            lock (lock_)
            {
                if (timer_ == t) t.Change(Period, Timeout.InfiniteTimeSpan);
            }
        }
    }
}
