/*
 * Attached Command property for a ListView. It hooks ItemClick, and each click executes the
 * command read from the list at that moment, with ClickedItem as the parameter. ItemClick fires
 * only when the ListView has IsItemClickEnabled set.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.Windows.Input;

namespace GalvoLio.ViewModels
{
	public class ListViewItemClickCommand
	{
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ListViewItemClickCommand),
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
			// Any other element type ignores the property silently.
			var control = d as ListView;
			if (control != null)
			{
                // Removed first, so repeated sets leave a single handler.
                control.ItemClick -= new ItemClickEventHandler(listView_ItemClick);
                control.ItemClick += new ItemClickEventHandler(listView_ItemClick);
			}
		}

        static void listView_ItemClick(object sender, ItemClickEventArgs e)
        {
            ListView listView = sender as ListView;
            // Reading the command at click time means rebinding to another command needs no
            // re-hook.
            ICommand command = GetCommand(listView);
            command.Execute(e.ClickedItem);
        }
	}
}
