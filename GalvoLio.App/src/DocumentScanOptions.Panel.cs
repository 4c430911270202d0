/*
 * Links the document scan options flyout to ScanOptionsPanel, which fills each combo box from the
 * settings in DataContext and writes choices back; every handler casts DataContext, so it must
 * hold a DocumentScanSettings.
 */
using GalvoLio.DataModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The handlers of DocumentScanOptions.xaml, as in PhotoScanOptions.
    /// </summary>
    public sealed partial class DocumentScanOptions
    {
        private void OnOptionsLoaded(object sender, RoutedEventArgs e)
        {
            ScanOptionsPanel.Show(OptionsPanel, (ScanSettings)DataContext);
        }

        private void OnOptionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScanOptionsPanel.Choose((ComboBox)sender, OptionsPanel, (ScanSettings)DataContext);
        }

        /// <summary>
        /// Restoring defaults changes the settings behind the combo boxes, so the panel is shown
        /// again.
        /// </summary>
        private void OnRestoreDefaultsClick(object sender, RoutedEventArgs e)
        {
            ((DocumentScanSettings)DataContext).RestoreDefaults();
            ScanOptionsPanel.Show(OptionsPanel, (ScanSettings)DataContext);
        }
    }
}
