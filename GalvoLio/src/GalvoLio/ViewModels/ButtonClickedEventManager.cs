using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// Manages button click events; fires commands with the button's tag when
    /// the button is clicked.
    /// </summary>
    public class ButtonClickedEventManager : DependencyObject
    {
        // Attached property for button clicked commands
        public static DependencyProperty ButtonClickedCommandProperty =
            DependencyProperty.RegisterAttached("ButtonClickedCommand", typeof(ICommand),
                typeof(ButtonClickedEventManager), new PropertyMetadata(null, OnButtonClickedCommandChanged));

        // The Click handler attached for the current command, so that a change can detach it
        private static DependencyProperty ButtonClickedHandlerProperty =
            DependencyProperty.RegisterAttached("ButtonClickedHandler", typeof(RoutedEventHandler),
                typeof(ButtonClickedEventManager), new PropertyMetadata(null));

        /// <summary>
        /// Invoked when the ButtonClickedCommand is changed; sets the internal event handlers.
        /// </summary>
        private static void OnButtonClickedCommandChanged(
           DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            Button button = depObj as Button;

            // Only Button targets are wired; on any other element the property is stored but
            // nothing fires.
            if (button != null)
            {
                // The handler of the previous command goes, so a click runs only the current one.
                button.Click -= (RoutedEventHandler)button.GetValue(ButtonClickedHandlerProperty);
            }
            if (button != null && e.NewValue is ICommand)
            {
                RoutedEventHandler handler;
                button.Click += handler = (o, args) =>
                {
                    // Uses the command captured at change time; the next change replaces this
                    // handler.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(button.Tag);
                };
                button.SetValue(ButtonClickedHandlerProperty, handler);
            }
        }

        /// <summary>
        /// Gets the command which is bound to the control used as an arg.
        /// </summary>
        public static ICommand GetButtonClickedCommand(DependencyObject depObj)
        {
            return (ICommand)depObj.GetValue(ButtonClickedCommandProperty);
        }

        /// <summary>
        /// Sets the command to bind to the control.
        /// </summary>
        public static void SetButtonClickedCommand(DependencyObject depObj, ICommand value)
        {
            depObj.SetValue(ButtonClickedCommandProperty, value);
        }
    }
}
