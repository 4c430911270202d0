/*
 * Shows the photo scan options of the shared application state: the constructor puts its
 * PhotoScanSettings in DataContext, and the handlers pass it to ScanOptionsPanel, which fills the
 * combo boxes on load and stores each choice.
 */
using GalvoLio.DataModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// User Control implementation to show the photo scan options
    /// </summary>
    public sealed partial class PhotoScanOptions : UserControl
    {
        public PhotoScanOptions(ApplicationState _appstate)
        {
            this.InitializeComponent();
            this.DataContext = _appstate.PhotoScanSettings;
        }

        private void OnOptionsLoaded(object sender, RoutedEventArgs e)
        {
            ScanOptionsPanel.Show(OptionsPanel, (ScanSettings)DataContext);
        }

        private void OnOptionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScanOptionsPanel.Choose((ComboBox)sender, OptionsPanel, (ScanSettings)DataContext);
        }

        /// <summary>
        /// Without the second Show, the combo boxes would keep showing the values from before the
        /// reset.
        /// </summary>
        private void OnRestoreDefaultsClick(object sender, RoutedEventArgs e)
        {
            ((PhotoScanSettings)DataContext).RestoreDefaults();
            ScanOptionsPanel.Show(OptionsPanel, (ScanSettings)DataContext);
        }
    }
}
