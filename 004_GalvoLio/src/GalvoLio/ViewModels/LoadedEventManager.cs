using System.Windows.Input;
using Windows.UI.Xaml;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// A class for binding Load and Unload event to command.
    /// </summary>
    public class LoadedEventManager : DependencyObject
    {
        /// <summary>
        /// One command gets true on Loaded and false on Unloaded.
        /// </summary>
        public static DependencyProperty LoadedCommandProperty =
            DependencyProperty.RegisterAttached("LoadedCommand", typeof(ICommand), typeof(LoadedEventManager), new PropertyMetadata(null, OnLoadedCommandChanged));
        
        private static void OnLoadedCommandChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var element = depObj as FrameworkElement;
            // Clearing the property to null adds nothing, yet handlers from earlier values stay
            // attached and keep firing.
            if (element != null && e.NewValue is ICommand)
            {
                element.Loaded += delegate (object o, RoutedEventArgs args)
                {
                    // Uses the value captured when the handler was added, not the property's
                    // current value.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(true);
                    }
                };

                element.Unloaded += delegate (object o, RoutedEventArgs args)
                {
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(false);
                    }
                };
            }
        }

        public static ICommand GetLoadedCommand(DependencyObject depObj)
        {
            return (ICommand)depObj.GetValue(LoadedCommandProperty);
        }
        
        public static void SetLoadedCommand(DependencyObject depObj, ICommand value)
        {
            depObj.SetValue(LoadedCommandProperty, value);
        }
    }
}
