using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The About flyout's content: the app's title and version.
    /// </summary>
    public sealed partial class AboutUserControl : UserControl
    {
        public AboutUserControl()
        {
            this.InitializeComponent();

            AppTitleText.Text = App.LoadString("AppTitle");
            VersionText.Text = typeof(App).Assembly.GetName().Version.ToString();
        }
    }
}
