/*
 * Starts the app the way its host does and drives it end to end: each test gets its own
 * GALVOLIO_HOME folder and captured console output, and both are restored in Dispose. Work on UI
 * objects goes through Ui, which runs it on the window's dispatcher and waits, and WaitFor polls a
 * condition there until it holds. Settings are reached as a user would reach them: PickSetting
 * shows the settings pane and invokes a command by id, and OpenFlyout returns the content of the
 * popup that this opens. Some tests run a ScannerDevice Device on a local port and start the app
 * again to check what earlier launches left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GalvoLio;
using GalvoLio.DataModel;
using ScannerDevice;
using Windows.UI.ApplicationSettings;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xunit;

/// <summary>The app started as the host starts it (Application.Start with the command line), in a home of its own.</summary>
public class AppTests : IDisposable
{
    readonly string home = Path.Combine(Path.GetTempPath(), "galvolio-app-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter stdout = Console.Out;

    public AppTests()
    {
        Environment.SetEnvironmentVariable("GALVOLIO_HOME", home);
        // The assertions look for the app's messages in this captured text.
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        Environment.SetEnvironmentVariable("GALVOLIO_HOME", null);
        // DirectoryNotFoundException is an IOException, so a test that never created the home
        // still disposes.
        try { Directory.Delete(home, true); } catch (IOException) { }
    }

    static void Start(params string[] args) => Application.Start(p => new App(), args);

    /// <summary>
    /// Blocks the test thread until the action has run on the UI thread; an exception thrown there
    /// comes back wrapped in an AggregateException by Wait.
    /// </summary>
    static void Ui(Action action) =>
        Window.Current.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => action()).AsTask().Wait();

    static void WaitFor(Func<bool> condition)
    {
        bool met = false;
        // The condition is checked on the UI thread up to 200 times, 50 ms apart, so the test
        // fails after about 10 seconds.
        for (int i = 0; i < 200 && !met; i++, Thread.Sleep(50)) Ui(() => met = condition());
        Assert.True(met);
    }

    /// <summary>Shows the settings pane and picks the command with that id.</summary>
    static void PickSetting(string id)
    {
        SettingsCommand command = null;
        Windows.Foundation.TypedEventHandler<SettingsPane, SettingsPaneCommandsRequestedEventArgs> take =
            (pane, e) => command = e.Request.ApplicationCommands.First(c => (string)c.Id == id);
        // The handler is removed right after Show, so only that showing sets command, and Invoked
        // then runs on the UI thread.
        SettingsPane.GetForCurrentView().CommandsRequested += take;
        SettingsPane.Show();
        SettingsPane.GetForCurrentView().CommandsRequested -= take;
        Ui(() => command.Invoked(command));
    }

    /// <summary>The content of the flyout that the settings command with that id opens.</summary>
    static T OpenFlyout<T>(string id)
    {
        PickSetting(id);
        // The popup opened last is taken as the flyout that this command just opened.
        return (T)((SettingsFlyout2)VisualTreeHelper.GetOpenPopups(Window.Current).Last().Child).Content;
    }

    [Fact]
    public void LaunchShowsMainPageWithItsItemsAndAsksForADevice()
    {
        Start();
        var page = Assert.IsType<MainPage>(((Frame)Window.Current.Content).Content);
        Assert.Equal(2, ((GridView)page.FindName("itemGridView")).Items.Count);
        Assert.Contains("GalvoLio.MainPage", output.ToString());
        Assert.Contains(App.LoadString("No device selected"), output.ToString());
    }

    [Fact]
    public void ActivationWithAnAddressMakesTheDeviceThereCurrent()
    {
        using (var scanner = new Device(new Options { HttpPort = 5391, Ledm = false, Name = "App Test Scanner" }))
        {
            scanner.Start();
            Start("galvolio:?ipaddr=" + scanner.HttpAddress);
            Assert.StartsWith(scanner.Options.Name, App.AppState.DeviceInfo.CurrentDevice.Name);
            Assert.DoesNotContain(App.LoadString("No device selected"), output.ToString());
        }
        // No scanner from this test listens on port 5392, so this launch must report that it
        // cannot contact the device.
        Start("galvolio:?ipaddr=127.0.0.1:5392");
        Assert.Contains(string.Format(App.LoadString("Cannot Contact Device"), "127.0.0.1:5392"), output.ToString());
    }

    [Fact]
    public void SettingsFlyoutsChangeWhatTheNextLaunchReads()
    {
        using (var scanner = new Device(new Options { HttpPort = 5393, Ledm = false, Name = "App Test Scanner" }))
        {
            scanner.Start();
            Start();

            var selectDevice = OpenFlyout<SelectDeviceSettings>("selDevice");
            Assert.Equal(646, ((SettingsFlyout2)VisualTreeHelper.GetOpenPopups(Window.Current).Last().Child).Width);
            var devices = (ListBox)selectDevice.FindName("AvailableDevicesList");
            // The automation peer's Invoke acts as a click on the refresh button.
            Ui(() => new ButtonAutomationPeer((Button)selectDevice.FindName("RefreshButton")).Invoke());
            WaitFor(() => devices.Items.Cast<DiscoveredDevice>().Any(d => d.Name.StartsWith(scanner.Options.Name)));
            // Selects the found scanner by its index, the same way a user's choice would set it.
            Ui(() => devices.SelectedIndex = devices.Items.Cast<DiscoveredDevice>().ToList().FindIndex(d => d.Name.StartsWith(scanner.Options.Name)));

            var photo = OpenFlyout<PhotoScanOptions>("photoOptions");
            var dataType = ((Panel)photo.FindName("OptionsPanel")).Children.OfType<ComboBox>().First(c => (string)c.Tag == "DataType");
            WaitFor(() => dataType.Items.Count > 0);
            Ui(() => dataType.SelectedIndex = dataType.Items.Cast<Tuple<ScanDataType, string>>().ToList().FindIndex(t => t.Item1 == ScanDataType.Gray));

            var document = OpenFlyout<DocumentScanOptions>("docOptions");
            var resolution = ((Panel)document.FindName("OptionsPanel")).Children.OfType<ComboBox>().First(c => (string)c.Tag == "Resolution");
            WaitFor(() => resolution.Items.Count > 0);
            Ui(() => resolution.SelectedIndex = resolution.Items.IndexOf(300));

            var preferences = OpenFlyout<GalvoLio.AppPreferences>("appPreferences");
            var docName = (TextBox)preferences.FindName("DocFilenameTextBox");
            Assert.Equal("DocScan", docName.Text);
            Assert.Equal("PhotoScan", ((TextBox)preferences.FindName("PhotoFilenameTextBox")).Text);
            var photoName = new FrameworkElementAutomationPeer((TextBox)preferences.FindName("PhotoFilenameTextBox"));
            Ui(() =>
            {
                new FrameworkElementAutomationPeer(docName).SetFocus();
                docName.Text = " Letters ";
                photoName.SetFocus();
                new FrameworkElementAutomationPeer(docName).SetFocus();
                docName.Text = "Letters/2";
                photoName.SetFocus();
            });
            // The padded name must end up trimmed to "Letters", and the name with a slash must not
            // replace it when focus moves away.
            Assert.Equal("Letters", docName.Text);

            OpenFlyout<AboutUserControl>("about");
            PickSetting("privacyStatement");
            Assert.Contains("[Launcher] " + App.LoadString("PrivacyStatementURL"), output.ToString());

            // A second launch in the same home; the asserts that follow check that each flyout's
            // choice was read back.
            Start();
            Assert.StartsWith(scanner.Options.Name, App.AppState.DeviceInfo.CurrentDevice.Name);
            Assert.Equal(ScanDataType.Gray, App.AppState.PhotoScanSettings.DataType.Item1);
            Assert.Equal(300, App.AppState.DocumentScanSettings.Resolution);
            Assert.Equal("Letters", App.AppState.AppPreferences.DocBaseFilename);
            Assert.Equal("Letters", ((TextBox)OpenFlyout<GalvoLio.AppPreferences>("appPreferences").FindName("DocFilenameTextBox")).Text);
        }
    }
}
