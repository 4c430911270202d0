using System.ComponentModel;
using GalvoLio.ViewModels;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The first page: the photo and document items of MainPageViewModel, each of which starts a
    /// scan, the current device and the settings command. The page sets its elements from the view
    /// model itself (bindings are not loaded).
    /// </summary>
    public sealed partial class MainPage : Page
    {
        private readonly MainPageViewModel _viewModel;

        public MainPage()
        {
            this.InitializeComponent();

            _viewModel = App.AppState.GetMainPageViewModel();
            this.DataContext = _viewModel;
            pageTitle.Text = _viewModel.AppTitle;
            itemGridView.ItemsSource = _viewModel.Items;
            GridViewItemClickCommand.SetCommand(itemGridView, _viewModel.ScanCommand);
            ButtonClickedEventManager.SetButtonClickedCommand(settingsButton, _viewModel.SettingsCommand);
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            ShowCurrentDevice();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentDevice")
            {
                ShowCurrentDevice();
            }
        }

        private void ShowCurrentDevice()
        {
            currentDeviceName.Text = (_viewModel.CurrentDevice != null) ? _viewModel.CurrentDevice.Name : "";
        }

        /// <summary>
        /// Once the page is shown, a current device is refreshed, or the user is asked to choose one.
        /// </summary>
        private async void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.Initialize();
        }
    }
}
