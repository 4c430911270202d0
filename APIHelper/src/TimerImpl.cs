using System;
using System.Threading;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Resources;
using Windows.UI.Core;
using Windows.UI.Popups;
using System.Runtime;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Text;
using Windows.Networking.Sockets;
using Windows.Networking.Connectivity;
using Windows.Networking;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Automation;
using Windows.UI.Core.AnimationMetrics;
using Windows.UI.Input;
using Windows.UI;

using APIHelperInterface;

namespace APIHelper
{
    /// <summary>
    /// Subclasses DispatcherTimer, so ticks are raised on the dispatcher thread that owns the
    /// timer.
    /// </summary>
    public sealed class TimerImpl : DispatcherTimer, APIHelperInterface.ITimer
    {
        public object Tag { get; set; }
        /// <summary>
        /// Explicit interface property forwards to DispatcherTimer.Interval, so shared code can set
        /// the interval without seeing the XAML type.
        /// </summary>
        TimeSpan APIHelperInterface.ITimer.Interval { get { return this.Interval; } set { this.Interval = value; } }
        public new event EventHandler<object> Tick                // without 'new', gives a warning because DispatcherTimer already has an event Tick
        {
            add { base.Tick += value; }
            remove { base.Tick -= value; }
        }

    }
}
