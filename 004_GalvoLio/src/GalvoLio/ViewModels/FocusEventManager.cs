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

        /// <summary>
        /// Invoked when the FocusCommand is changed; sets the internal event handlers.
        /// </summary>
        private static void OnFocusCommandChanged(
           DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = depObj as UIElement;

            // Only non-null commands on UIElements attach handlers; setting null later leaves
            // earlier handlers attached, and each change adds another pair.
            if (element != null && e.NewValue is ICommand)
            {
                // The command receives true on focus gain and false on focus loss, so it must
                // accept a bool parameter.
                element.GotFocus += (o, args) =>
                {
                    // Reads the value captured at change time, not the current property value, so
                    // a handler keeps invoking the command it was attached with.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(true);
                };
                element.LostFocus += (o, args) =>
                {
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(false);
                };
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
