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

        /// <summary>
        /// Invoked when the ButtonClickedCommand is changed; sets the internal event handlers.
        /// </summary>
        private static void OnButtonClickedCommandChanged(
           DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            Button button = depObj as Button;

            // Only Button targets are wired; on any other element the property is stored but
            // nothing fires.
            if (button != null && e.NewValue is ICommand)
            {
                // Each non-null assignment adds another Click handler, so reassigning makes one
                // click run several commands.
                button.Click += (o, args) =>
                {
                    // Uses the command captured at change time rather than the property's current
                    // value.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                        command.Execute(button.Tag);
                };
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
