using GalvoLio.DataModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The page shown when the app is activated as a file open picker.
    /// </summary>
    public sealed partial class FilePickerPage : Page
    {
        public FilePickerPage(ApplicationState appState)
        {
        }

        public void Activate(FileOpenPickerActivatedEventArgs args)
        {
        }
    }
}
