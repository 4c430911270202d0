/*
 * Shows the document scan options by binding the control to the DocumentScanSettings of the
 * application state passed to its constructor. Beyond that DataContext, the control holds no state
 * or logic of its own.
 */
using GalvoLio.Common;
using GalvoLio.DataModel;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.Email;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace GalvoLio
{
    /// <summary>
    /// User Control implementation to show the document scan options
    /// </summary>
    public sealed partial class DocumentScanOptions : UserControl
    {
        public DocumentScanOptions(ApplicationState _appstate)
        {
            this.InitializeComponent();
            this.DataContext = _appstate.DocumentScanSettings;
        }
    }
}
