using GalvoLio.DataModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace GalvoLio
{
    /// <summary>
    /// A settings flyout: a light-dismiss popup with a back button, a header, an optional subtext
    /// (the app's title) and the settings control given as its Content. Back closes it and shows
    /// the settings pane again.
    /// </summary>
    public sealed partial class SettingsFlyout2 : UserControl
    {
        public enum SettingsFlyoutWidth { Narrow = 346, Wide = 646 }

        private readonly ApplicationState _appstate;
        private readonly Popup _popup = new Popup { IsLightDismissEnabled = true };

        public SettingsFlyout2(ApplicationState appstate)
        {
            this.InitializeComponent();

            _appstate = appstate;
            _popup.Child = this;
            SubtextBlock.Text = App.LoadString("AppTitle");
            FlyoutWidth = SettingsFlyoutWidth.Narrow;
        }

        public SettingsFlyoutWidth FlyoutWidth
        {
            get { return (SettingsFlyoutWidth)Width; }
            set { Width = (double)value; }
        }

        public new object Content
        {
            get { return ContentHost.Content; }
            set { ContentHost.Content = value; }
        }

        public string HeaderText
        {
            get { return HeaderTextBlock.Text; }
            set { HeaderTextBlock.Text = value; }
        }

        public Visibility IsSubtextVisible
        {
            get { return SubtextBlock.Visibility; }
            set { SubtextBlock.Visibility = value; }
        }

        public bool IsOpen
        {
            get { return _popup.IsOpen; }
            set { _popup.IsOpen = value; }
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
            _appstate.PageNavigator.ShowSettingsPane();
        }
    }
}
