using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// Manages focus events; fires commands when control is focused and
    /// defocused.
    /// </summary>
    public class FocusEventManager : DependencyObject
    {
        // Attached property for focus commands
        public static DependencyProperty FocusCommandProperty =
            DependencyProperty.RegisterAttached("FocusCommand", typeof(ICommand),
                typeof(FocusEventManager), new PropertyMetadata(null, OnFocusCommandChanged));

        // The GotFocus and LostFocus handlers attached for the current command, so that a change
        // can detach them
        private static DependencyProperty GotFocusHandlerProperty =
            DependencyProperty.RegisterAttached("GotFocusHandler", typeof(RoutedEventHandler),
                typeof(FocusEventManager), new PropertyMetadata(null));
        private static DependencyProperty LostFocusHandlerProperty =
            DependencyProperty.RegisterAttached("LostFocusHandler", typeof(RoutedEventHandler),
                typeof(FocusEventManager), new PropertyMetadata(null));

        /// <summary>
        /// Invoked when the FocusCommand is changed; sets the internal event handlers.
        /// </summary>
        private static void OnFocusCommandChanged(
           DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = depObj as UIElement;

            // Each change detaches the pair of handlers of the previous command; only non-null
            // commands on UIElements attach a new pair.
            if (element != null)
            {
                element.GotFocus -= (RoutedEventHandler)element.GetValue(GotFocusHandlerProperty);
                element.LostFocus -= (RoutedEventHandler)element.GetValue(LostFocusHandlerProperty);
            }
            if (element != null && e.NewValue is ICommand)
            {
                // The command receives true on focus gain and false on focus loss, so it must
                // accept a bool parameter.
                RoutedEventHandler gotFocus, lostFocus;
                element.GotFocus += gotFocus = (o, args) =>
                {
                    // Reads the value captured at change time; the next change replaces this
                    // handler.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(true);
                };
                element.LostFocus += lostFocus = (o, args) =>
                {
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(false);
                };
                element.SetValue(GotFocusHandlerProperty, gotFocus);
                element.SetValue(LostFocusHandlerProperty, lostFocus);
            }
        }

        /// <summary>
        /// Gets the command which is bound to the control used as an arg.
        /// </summary>
        public static ICommand GetFocusCommand(DependencyObject depObj)
        {
            // Returns null when the property was never set on this object.
            return (ICommand)depObj.GetValue(FocusCommandProperty);
        }

        /// <summary>
        /// Sets the command to bind to the control.
        /// </summary>
        public static void SetFocusCommand(DependencyObject depObj, ICommand value)
        {
            depObj.SetValue(FocusCommandProperty, value);
        }
    }
}
