/*
 * Attached Command property for a GridView. Setting it hooks ItemClick once, and each click runs
 * the command stored on the grid at that moment, with the clicked item as the parameter. Because
 * the command is read at click time, later changes to the property need no rehooking. Targets
 * other than a GridView are ignored.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.Windows.Input;

namespace GalvoLio.ViewModels
{
    public class GridViewItemClickCommand
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(GridViewItemClickCommand),
            new PropertyMetadata(null, CommandPropertyChanged));

        public static void SetCommand(DependencyObject attached, ICommand value)
        {
            attached.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(DependencyObject attached)
        {
            return (ICommand)attached.GetValue(CommandProperty);
        }

        private static void CommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as GridView;
            if (control != null)
            {
                // Removed first, so the handler is attached once however often the property
                // changes; the GridView needs IsItemClickEnabled for ItemClick to fire.
                control.ItemClick -= new ItemClickEventHandler(gridView_ItemClick);
                control.ItemClick += new ItemClickEventHandler(gridView_ItemClick);
            }
        }

        static void gridView_ItemClick(object sender, ItemClickEventArgs e)
        {
            GridView gridView = sender as GridView;
            // The command is fetched from the sender when the click happens, and CanExecute is not
            // consulted before Execute.
            ICommand command = GetCommand(gridView);
            command.Execute(e.ClickedItem);
        }
    }
}
