using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace GalvoLio.ViewModels
{
	// This class implements an Attached Property that can be attached to
	// a ListBox control which as a command that is invoked whenever the user
	// selects an item in the list.
	public class ListBoxItemClickCommand
	{
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ListBoxItemClickCommand),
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
			// Selection is used as a click, since ListBox has no ItemClick.
			var control = d as ListBox;
			if (control != null)
			{
                control.SelectionChanged -= new SelectionChangedEventHandler(listBox_ItemClick);
                control.SelectionChanged += new SelectionChangedEventHandler(listBox_ItemClick);
			}
		}

        private static void listBox_ItemClick(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox != null && listBox.SelectedIndex != -1)
            {
                // Deselect previous item
                listBox.SelectedIndex = -1;
                // Taken from the event arguments because the selection was just cleared.
                var ClickedItem = e.AddedItems[0];
                var command = GetCommand(listBox);
                command.Execute(ClickedItem);             
            }
        }        
	}
}
