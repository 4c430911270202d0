/*
 * Attached TextChangedCommand property that runs an ICommand with the TextBox's Text every time
 * the text changes. The handler for the current command is kept in a private attached property on
 * the text box. Each new value therefore detaches the old handler first, and at most one stays
 * hooked; a null or non-command value just removes it. Targets other than a TextBox are ignored.
 */
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// A class for binding Textbox.TextChanged event to command
    /// </summary>
    public class TextChangedEventManager : DependencyObject
    {
        public static DependencyProperty TextChangedCommandProperty =
            DependencyProperty.RegisterAttached("TextChangedCommand", typeof(ICommand), typeof(TextChangedEventManager), new PropertyMetadata(null, OnTextChangedCommandChanged));

        // The TextChanged handler attached for the current command, so that a change can detach it
        private static DependencyProperty TextChangedHandlerProperty =
            DependencyProperty.RegisterAttached("TextChangedHandler", typeof(TextChangedEventHandler), typeof(TextChangedEventManager), new PropertyMetadata(null));

        private static void OnTextChangedCommandChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // Kept on the text box, so that the next change detaches it.
            TextChangedEventHandler handler = null;
            {
                // The as cast means a non-TextBox gets no handler and raises no error.
                var textbox = depObj as TextBox;
                if (textbox != null)
                {
                    textbox.TextChanged -= (TextChangedEventHandler)textbox.GetValue(TextChangedHandlerProperty);
                }
                if (textbox != null && e.NewValue is ICommand)
                {
                    textbox.TextChanged += handler = (object o, TextChangedEventArgs args) =>
                    {
                        // The closure holds the command from this change, not the live property
                        // value.
                        ICommand command = e.NewValue as ICommand;
                        if (command != null)
                        {
                            // Passes the text as it stands when the event runs, and does not check
                            // CanExecute.
                            command.Execute(textbox.Text);
                        }
                    };
                    // Without this stored handler, the next change could not find it to remove,
                    // and handlers would accumulate.
                    textbox.SetValue(TextChangedHandlerProperty, handler);
                }
            }
        }

        public static ICommand GetTextChangedCommand(DependencyObject depObj)
        {
            return (ICommand)depObj.GetValue(TextChangedCommandProperty);
        }

        public static void SetTextChangedCommand(DependencyObject depObj, ICommand value)
        {
            depObj.SetValue(TextChangedCommandProperty, value);
        }
    }
}
