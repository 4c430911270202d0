/*
 * Builds the device chooser from one view model taken from the application state. The constructor
 * wires both device lists, the refresh button and the manual address search to the view model's
 * commands, and copies the tool tips and the not-found text from it once. Afterwards, changes to
 * five view model properties show or hide panels, move focus or set the refresh state, and each
 * change to the remembered list rebuilds a row of delete buttons, one per device.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using GalvoLio.DataModel;
using GalvoLio.ViewModels;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The Select Device flyout's content, a view of SelectDevicePageViewModel: the available and
    /// the remembered devices (choosing one selects it), refresh, a search by address and a delete
    /// button for each remembered device. The control sets its elements and the view model's
    /// behaviours itself (bindings are not loaded).
    /// </summary>
    public sealed partial class SelectDeviceSettings : UserControl
    {
        /// <summary>
        /// Set once in the constructor and read by both handlers; it is the same object as the
        /// DataContext.
        /// </summary>
        private readonly SelectDevicePageViewModel _viewModel;

        public SelectDeviceSettings(ApplicationState _appstate)
        {
            this.InitializeComponent();

            _viewModel = _appstate.GetSettingsPageViewModel();
            this.DataContext = _viewModel;
            LoadedEventManager.SetLoadedCommand(this, _viewModel.PageLoadedCommand);

            // Both lists share SelectCommand, so choosing a device from the available list or from
            // the remembered one goes through the same command.
            AvailableDevicesList.ItemsSource = _viewModel.AvailableDevices;
            ListBoxItemClickCommand.SetCommand(AvailableDevicesList, _viewModel.SelectCommand);
            MRUDevicesList.ItemsSource = _viewModel.MRUDevices;
            ListBoxItemClickCommand.SetCommand(MRUDevicesList, _viewModel.SelectCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(RefreshButton, _viewModel.RefreshAvailableCommand);
            SetToolTipManager.SetValue(RefreshButton, _viewModel.ToolTip_Refresh);
            SetToolTipManager.SetValue(AvailableDevicesList, _viewModel.ToolTip_Select);

            TappedEventManager.SetTappedCommand(ManualSearchTitle, _viewModel.ManualSearchTitle_Tapped_Command);
            TextChangedEventManager.SetTextChangedCommand(ManualAddress, _viewModel.ManualAddressChangedCommand);
            KeyUpDownEventManager.SetKeyUpDownCommand(ManualAddress, _viewModel.ManualAddress_KeyUpDown_Command);
            FocusEventManager.SetFocusCommand(ManualAddress, _viewModel.ManualAddressOnFocusEventCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(ManualSearchButton, _viewModel.ManualSearchStartCommand);
            SetToolTipManager.SetValue(ManualSearchButton, _viewModel.ToolTip_Search);
            // Copied once, so later changes to this text are not followed; only IsNotFoundEnabled
            // toggles the block afterwards.
            NotFoundText.Text = _viewModel.SpecifiedDeviceNotFound;

            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _viewModel.MRUDevices.CollectionChanged += OnMRUDevicesChanged;
            // Called directly once so that buttons exist for devices already remembered before any
            // collection change; the handler ignores its arguments, so the nulls do no harm.
            OnMRUDevicesChanged(null, null);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as literal strings, and any other name is ignored, so a
            // renamed view model property would stop updating its element. Until a listed property
            // first changes, its element keeps its initial state.
            switch (e.PropertyName)
            {
                case "IsManualSearchEnabled":
                    ManualSearchPanel.Visibility = _viewModel.IsManualSearchEnabled ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case "IsNotFoundEnabled":
                    NotFoundText.Visibility = _viewModel.IsNotFoundEnabled ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case "ManualAddressFocused":
                    FocusStateManager.SetState(ManualAddress, _viewModel.ManualAddressFocused);
                    break;
                case "ManualSearchFocused":
                    FocusStateManager.SetState(ManualSearchButton, _viewModel.ManualSearchFocused);
                    break;
                case "RefreshState":
                    InteractionManager.SetState(RefreshButton, _viewModel.RefreshState);
                    break;
            }
        }

        /// <summary>
        /// One delete button for each remembered device, tagged with its address.
        /// </summary>
        private void OnMRUDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change, whatever its kind, clears and rebuilds the whole row from the current
            // list, so the buttons stay in list order and never duplicate; an empty list leaves no
            // buttons.
            MRUDeleteButtons.Children.Clear();
            foreach (DiscoveredDevice device in _viewModel.MRUDevices)
            {
                // Every button shares DeleteMRUDeviceCommand; only the caption and the address in
                // Tag tell the buttons apart.
                Button delete = new Button { Content = "Delete " + device.Name, Tag = device.Address };
                ButtonClickedEventManager.SetButtonClickedCommand(delete, _viewModel.DeleteMRUDeviceCommand);
                MRUDeleteButtons.Children.Add(delete);
            }
        }
    }
}
