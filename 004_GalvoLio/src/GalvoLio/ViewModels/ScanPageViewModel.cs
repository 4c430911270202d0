using GalvoLio.DataModel;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// View model of ScannedItemsPage.
    /// </summary>
    public class ScanPageViewModel : ViewModelBase
    {
        public ScanPageViewModel(ApplicationState appstate)
            : base(appstate)
        {
        }
    }
}
