using System.ComponentModel;
using System.Linq;
using GalvoLio.ViewModels;
using SynchronizedList.Behaviors;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace GalvoLio
{
    /// <summary>
    /// The scan page ("Scan" in App's page map): the scanned items of ScanPageViewModel, in a
    /// semantic zoom of their normal and zoomed-out views, with the commands on the selected item
    /// and the scan status. The page sets its elements from the view model itself (bindings are
    /// not loaded).
    /// </summary>
    public sealed partial class ScannedItemsPage : Page
    {
        private readonly ScanPageViewModel _viewModel;

        public ScannedItemsPage()
        {
            this.InitializeComponent();

            _viewModel = App.AppState.GetScanPageViewModel();
            this.DataContext = _viewModel;
            itemGridView.ItemsSource = _viewModel.ScannedItems;
            zoomedOutGridView.ItemsSource = _viewModel.ScannedItems;
            SynchronizedCollection.SetCollection(itemGridView, _viewModel.SelectedItems);
            ButtonClickedEventManager.SetButtonClickedCommand(backButton, _viewModel.GoBackCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(scanButton, _viewModel.ScanCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(cancelButton, _viewModel.CancelCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(rotateButton, _viewModel.RotateCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(duplicateButton, _viewModel.DuplicateCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(deleteButton, _viewModel.DeleteCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(saveButton, _viewModel.SaveCommand);
            statusText.Text = _viewModel.Status ?? "";
            ShowScanning();
        }

        /// <summary>
        /// Reached from the main page, the page scans at once with the preset chosen there; coming
        /// back (from the crop page, or restored) it shows the items as they are.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            if (e.NavigationMode == NavigationMode.New)
            {
                _viewModel.ScanCommand.Execute(null);
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status")
            {
                statusText.Text = _viewModel.Status;
            }
            else if (e.PropertyName == "IsScanning")
            {
                ShowScanning();
            }
        }

        /// <summary>
        /// While a scan runs, its cancel button takes the place of the scan button.
        /// </summary>
        private void ShowScanning()
        {
            scanButton.Visibility = _viewModel.IsScanning ? Visibility.Collapsed : Visibility.Visible;
            cancelButton.Visibility = _viewModel.IsScanning ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the crop page on the selected item, by its index in the scanned items.
        /// </summary>
        private void OnCropClick(object sender, RoutedEventArgs e)
        {
            var item = _viewModel.SelectedItems.FirstOrDefault();
            if (item != null)
            {
                Frame.Navigate(typeof(CropPage), _viewModel.ScannedItems.IndexOf(item));
            }
        }
    }
}
