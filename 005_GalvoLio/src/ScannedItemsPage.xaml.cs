using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The scan page ("Scan" in App's page map).
    /// </summary>
    public sealed partial class ScannedItemsPage : Page
    {
        public ScannedItemsPage()
        {
        }
    }
}
