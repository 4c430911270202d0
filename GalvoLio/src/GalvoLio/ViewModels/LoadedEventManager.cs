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

        // The Loaded and Unloaded handlers attached for the current command, so that a change can detach them
        private static DependencyProperty LoadedHandlerProperty =
            DependencyProperty.RegisterAttached("LoadedHandler", typeof(RoutedEventHandler), typeof(LoadedEventManager), new PropertyMetadata(null));
        private static DependencyProperty UnloadedHandlerProperty =
            DependencyProperty.RegisterAttached("UnloadedHandler", typeof(RoutedEventHandler), typeof(LoadedEventManager), new PropertyMetadata(null));
        
        private static void OnLoadedCommandChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var element = depObj as FrameworkElement;
            // The handlers of the previous value go; clearing the property to null adds none.
            if (element != null)
            {
                element.Loaded -= (RoutedEventHandler)element.GetValue(LoadedHandlerProperty);
                element.Unloaded -= (RoutedEventHandler)element.GetValue(UnloadedHandlerProperty);
            }
            if (element != null && e.NewValue is ICommand)
            {
                RoutedEventHandler loaded, unloaded;
                element.Loaded += loaded = delegate (object o, RoutedEventArgs args)
                {
                    // Uses the value captured when the handler was added; the next change
                    // replaces this handler.
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(true);
                    }
                };

                element.Unloaded += unloaded = delegate (object o, RoutedEventArgs args)
                {
                    ICommand command = e.NewValue as ICommand;
                    if (command != null)
                    {
                        command.Execute(false);
                    }
                };
                element.SetValue(LoadedHandlerProperty, loaded);
                element.SetValue(UnloadedHandlerProperty, unloaded);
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
