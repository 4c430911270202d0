using System.Collections.Specialized;
using System.ComponentModel;
using GalvoLio.DataModel;
using GalvoLio.ViewModels;
using Windows.ApplicationModel.Activation;
using Windows.Storage.Pickers.Provider;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The page shown when the app is activated as a file open picker: it scans as the scan page
    /// does (ScanPageViewModel) and hands each scanned page to the picker of the calling app.
    /// </summary>
    public sealed partial class FilePickerPage : Page
    {
        private readonly ScanPageViewModel _viewModel;

        public FilePickerPage(ApplicationState appState)
        {
            this.InitializeComponent();

            _viewModel = appState.GetScanPageViewModel();
            this.DataContext = _viewModel;
            itemGridView.ItemsSource = _viewModel.ScannedItems;
            ButtonClickedEventManager.SetButtonClickedCommand(scanButton, _viewModel.ScanCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(cancelButton, _viewModel.CancelCommand);
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _viewModel.ScannedItems.CollectionChanged += OnScannedItemsChanged;
            ShowScanning();
        }

        /// <summary>
        /// The picker of the calling app, which this page fills.
        /// </summary>
        public FileOpenPickerUI FileOpenPickerUI { get; private set; }

        public void Activate(FileOpenPickerActivatedEventArgs args)
        {
            FileOpenPickerUI = args.FileOpenPickerUI;
            Window.Current.Content = this;
            Window.Current.Activate();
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

        private async void OnScannedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;
            foreach (ScannedItem item in e.NewItems)
            {
                FileOpenPickerUI.AddFile(item.Guid.ToString(), await item.GetRenderedFile());
            }
        }
    }
}
