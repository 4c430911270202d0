/*
 * Attached KeyUpDownCommand property that forwards both KeyDown and KeyUp of a FrameworkElement to
 * one ICommand, passing the raw KeyRoutedEventArgs as the parameter. The handler pair created for
 * a value is stored in two private attached properties on the element. Each change therefore
 * removes exactly that pair before adding a new one, keeping at most one pair hooked.
 */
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
        /// Changing this value is the only thing that hooks or unhooks key handlers; the getter and
        /// setter just wrap GetValue and SetValue.
        /// </summary>
        public static DependencyProperty KeyUpDownCommandProperty =
            DependencyProperty.RegisterAttached("KeyUpDownCommand", typeof(ICommand), typeof(KeyUpDownEventManager), new PropertyMetadata(null, OnKeyUpDownCommandChanged));

        // The KeyDown and KeyUp handlers attached for the current command, so that a change can detach them
        private static DependencyProperty KeyDownHandlerProperty =
            DependencyProperty.RegisterAttached("KeyDownHandler", typeof(KeyEventHandler), typeof(KeyUpDownEventManager), new PropertyMetadata(null));
        private static DependencyProperty KeyUpHandlerProperty =
            DependencyProperty.RegisterAttached("KeyUpHandler", typeof(KeyEventHandler), typeof(KeyUpDownEventManager), new PropertyMetadata(null));

        private static void OnKeyUpDownCommandChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var element = depObj as FrameworkElement;
            if (element != null)
            {
                // The pair of handlers of the previous value goes before a new value adds its own.
                element.KeyDown -= (KeyEventHandler)element.GetValue(KeyDownHandlerProperty);
                element.KeyUp -= (KeyEventHandler)element.GetValue(KeyUpHandlerProperty);
            }
            // A null or non-command value leaves the element with no key handlers.
            if (element != null && e.NewValue is ICommand)
            {
                KeyEventHandler keyDown, keyUp;
                element.KeyDown += keyDown = delegate (object o, KeyRoutedEventArgs args)
                {
                    // The closure holds e.NewValue from this change, so each handler runs the
                    // command it was made for rather than the live property value. CanExecute is
                    // not checked.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(args);
                    }
                };

                element.KeyUp += keyUp = delegate (object o, KeyRoutedEventArgs args)
                {
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(args);
                    }
                };
                // Storing the pair is what lets the next change detach them; without it, handlers
                // would stack up on every rebind.
                element.SetValue(KeyDownHandlerProperty, keyDown);
                element.SetValue(KeyUpHandlerProperty, keyUp);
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
