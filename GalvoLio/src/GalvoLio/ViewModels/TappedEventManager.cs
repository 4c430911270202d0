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

        // The Tapped handler attached for the current command, so that a change can detach it
        private static DependencyProperty TappedHandlerProperty =
            DependencyProperty.RegisterAttached("TappedHandler", typeof(TappedEventHandler),
                typeof(TappedEventManager), new PropertyMetadata(null));

        /// <summary>
        /// Invoked when the TappedCommand is changed; sets the internal event handlers.
        /// </summary>
        private static void OnTappedCommandChanged(
           DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = depObj as UIElement;

            // The handler of the previous command goes before a new command gets its own, so a tap
            // runs only the current command.
            if (element != null)
            {
                element.Tapped -= (TappedEventHandler)element.GetValue(TappedHandlerProperty);
            }
            if (element != null && e.NewValue is ICommand)
            {
                // The command receives the TappedRoutedEventArgs itself, so a typed command must
                // accept that type.
                TappedEventHandler handler;
                element.Tapped += handler = (o, args) =>
                {
                    // Uses the command captured when the property changed; the next change
                    // replaces this handler.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(args);
                };
                element.SetValue(TappedHandlerProperty, handler);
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
