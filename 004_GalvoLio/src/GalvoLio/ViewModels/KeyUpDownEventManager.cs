using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// A class for binding KeyUp and KeyDown event to command.
    /// </summary>
    public class KeyUpDownEventManager : DependencyObject
    {
        /// <summary>
        /// The same command gets both KeyDown and KeyUp; it tells them apart only through the event
        /// arguments.
        /// </summary>
        public static DependencyProperty KeyUpDownCommandProperty =
            DependencyProperty.RegisterAttached("KeyUpDownCommand", typeof(ICommand), typeof(KeyUpDownEventManager), new PropertyMetadata(null, OnKeyUpDownCommandChanged));

        private static void OnKeyUpDownCommandChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var element = depObj as FrameworkElement;
            if (element != null && e.NewValue is ICommand)
            {
                // Each new value adds another pair of handlers; earlier ones are never removed.
                element.KeyDown += delegate (object o, KeyRoutedEventArgs args)
                {
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(args);
                    }
                };

                element.KeyUp += delegate (object o, KeyRoutedEventArgs args)
                {
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(args);
                    }
                };
            }
        }

        public static ICommand GetKeyUpDownCommand(DependencyObject depObj)
        {
            return (ICommand)depObj.GetValue(KeyUpDownCommandProperty);
        }
        
        public static void SetKeyUpDownCommand(DependencyObject depObj, ICommand value)
        {
            depObj.SetValue(KeyUpDownCommandProperty, value);
        }
    }
}
