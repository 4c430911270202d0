using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// Manages Tapped events; fires commands when control are tapped.
    /// </summary>
    public class TappedEventManager : DependencyObject
    {
        // Attached property for Tapped commands
        public static DependencyProperty TappedCommandProperty =
            DependencyProperty.RegisterAttached("TappedCommand", typeof(ICommand),
                typeof(TappedEventManager), new PropertyMetadata(null, OnTappedCommandChanged));

        /// <summary>
        /// Invoked when the TappedCommand is changed; sets the internal event handlers.
        /// </summary>
        private static void OnTappedCommandChanged(
           DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = depObj as UIElement;

            // Each new non-null command adds another Tapped handler; previous handlers stay and
            // still fire with their own captured command.
            if (element != null && e.NewValue is ICommand)
            {
                // The command receives the TappedRoutedEventArgs itself, so a typed command must
                // accept that type.
                element.Tapped += (o, args) =>
                {
                    // Uses the command captured when the property changed, not the value read at
                    // tap time.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(args);
                };
            }
        }

        /// <summary>
        /// Gets the command which is bound to the control used as an arg.
        /// </summary>
        public static ICommand GetTappedCommand(DependencyObject depObj)
        {
            return (ICommand)depObj.GetValue(TappedCommandProperty);
        }

        /// <summary>
        /// Sets the command to bind to the control.
        /// </summary>
        public static void SetTappedCommand(DependencyObject depObj, ICommand value)
        {
            depObj.SetValue(TappedCommandProperty, value);
        }
    }
}
