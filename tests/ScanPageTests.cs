/*
 * Drives the GalvoLio app end to end against a ScannerDevice on loopback. Each test gets its own
 * home folder, a captured Console output, and a scanner on a free port set for WS-Scan with three
 * feeder pages. The constructor launches App with a galvolio: URI naming that scanner, and Dispose
 * stops the scanner and restores the console and environment. Every UI step goes through Ui, which
 * runs an action on the window's dispatcher and blocks until it ends; WaitFor polls a condition
 * the same way. Buttons are pressed by name through automation peers. The tests check the view
 * model, the page in the frame, and files on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GalvoLio;
using GalvoLio.DataModel;
using GalvoLio.ViewModels;
using ScannerDevice;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Xunit;

/// <summary>
/// The scan page, the crop page and the file picker page, from App's start (as the host starts
/// it, in a home of its own) against a WS-Scan stand-in scanner, through the page's view model.
/// </summary>
public class ScanPageTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a home of its own.
    /// </summary>
    readonly string home = Path.Combine(Path.GetTempPath(), "galvolio-scan-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The app's prompts are written to the console, so capturing it lets tests check for the
    /// unsaved-items prompt.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    readonly TextWriter stdout = Console.Out;
    readonly Device scanner;

    public ScanPageTests()
    {
        Environment.SetEnvironmentVariable("GALVOLIO_HOME", home);
        Console.SetOut(output);
        // The same free-port trick as in PlatformTests: bind to port 0, read the port, stop.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        // Ledm off, together with the WSScanOnly setting below, keeps the app on WS-Scan; a
        // document scan yields the three feeder pages.
        scanner = new Device(new Options { HttpPort = port, Ledm = false, FeederPages = 3 });
        scanner.Start();
        ApplicationData.Current.LocalSettings.Values["WSScanOnly"] = true;
        // The activation URI passes the scanner's address as ipaddr.
        Start("galvolio:?ipaddr=" + scanner.HttpAddress);
    }

    public void Dispose()
    {
        scanner.Dispose();
        Console.SetOut(stdout);
        Environment.SetEnvironmentVariable("GALVOLIO_HOME", null);
        // A delete that fails with IOException is ignored, so Dispose still finishes.
        try { Directory.Delete(home, true); } catch (IOException) { }
    }

    static void Start(params string[] args) => Application.Start(p => new App(), args);

    /// <summary>
    /// AsTask().Wait() blocks the test thread until the action has run on the UI thread, so its
    /// effects are visible on return.
    /// </summary>
    static void Ui(Action action) =>
        Window.Current.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => action()).AsTask().Wait();

    static void WaitFor(Func<bool> condition)
    {
        bool met = false;
        // Up to 300 checks 50 ms apart, about 15 seconds in all. Each check runs on the UI thread,
        // and the loop stops at the first true.
        for (int i = 0; i < 300 && !met; i++, Thread.Sleep(50)) Ui(() => met = condition());
        Assert.True(met);
    }

    /// <summary>
    /// The page currently shown in the window's frame.
    /// </summary>
    static object Page => ((Frame)Window.Current.Content).Content;

    /// <summary>
    /// Invoke raises the button's Click as a user press would.
    /// </summary>
    static void Press(Page page, string button) => Ui(() => new ButtonAutomationPeer((Button)page.FindName(button)).Invoke());

    /// <summary>Picks the main page's item of the preset (the scan page then scans at once) and waits for the scan.</summary>
    static ScanPageViewModel ScanFromMainPage(ScanPreset preset)
    {
        var main = App.AppState.GetMainPageViewModel();
        // Items[0] is the photo preset and Items[1] the document one; the command opens the scan
        // page, which scans at once.
        Ui(() => main.ScanCommand.Execute(main.Items[preset == ScanPreset.Photo ? 0 : 1]));
        var vm = (ScanPageViewModel)Assert.IsType<ScannedItemsPage>(Page).DataContext;
        // Done once scanning has stopped and every item's image reports a width.
        WaitFor(() => !vm.IsScanning && vm.ScannedItems.All(i => i.PixelWidth > 0));
        return vm;
    }

    static string Text(string key) => App.LoadString(key);
    /// <summary>
    /// Builds the expected final status: Done(OK, 3) formats "ScanStatusAndPagesScanned" with the
    /// text of "ScanStatusOK" and 3.
    /// </summary>
    static string Done(ScanStatus status, int pages) => string.Format(Text("ScanStatusAndPagesScanned"), Text("ScanStatus" + status), pages);

    [Fact]
    public void ScanFromTheScanPageAndCancel()
    {
        var status = new List<string>();
        var vm = ScanFromMainPage(ScanPreset.Document);
        Assert.Equal(3, vm.ScannedItems.Count);
        // The scanner used is remembered as the single most recently used device, and its name
        // begins with the scanner's name.
        Assert.StartsWith(scanner.Options.Name, App.AppState.DeviceInfo.MRUDevices.Single().Name);
        Assert.Equal(Done(ScanStatus.OK, 3), vm.Status);

        // The next scan from the page's scan button; cancel pressed when its first page is in.
        vm.PropertyChanged += (s, e) => { if (e.PropertyName == "Status") status.Add(vm.Status); };
        // Cancels as soon as the first page of the second scan arrives (3 + 1 = 4 items), so the
        // scan counts one page.
        vm.ScannedItems.CollectionChanged += (s, e) => { if (vm.ScannedItems.Count == 4) vm.CancelCommand.Execute(null); };
        Press((Page)Page, "scanButton");
        WaitFor(() => !vm.IsScanning);
        Assert.Equal(4, vm.ScannedItems.Count);
        // The first status names the current device and its address.
        Assert.Equal(string.Format(Text("ConnectingTo"), App.AppState.DeviceInfo.CurrentDevice.Name, App.AppState.DeviceInfo.CurrentDevice.Address), status.First());
        Assert.Equal(Done(ScanStatus.Canceled, 1), status.Last());
        // The page's status text shows the same final status as the view model.
        Assert.Equal(Done(ScanStatus.Canceled, 1), ((TextBlock)((Page)Page).FindName("statusText")).Text);
    }

    [Fact]
    public void RotateDuplicateDeleteAndCropThroughCropPage()
    {
        var vm = ScanFromMainPage(ScanPreset.Document);
        var page = (Page)Page;
        // A Func, because the page in the frame changes with navigation.
        Func<GridView> grid = () => (GridView)((Page)Page).FindName("itemGridView");
        var item = vm.ScannedItems[0];
        int width = item.PixelWidth, height = item.PixelHeight;

        // Selecting in the grid sets the view model's SelectedItems.
        Ui(() => grid().SelectedIndex = 0);
        Assert.Equal(new[] { item }, vm.SelectedItems);
        Press(page, "rotateButton");
        // A quarter turn swaps width and height.
        WaitFor(() => item.PixelWidth == height && item.PixelHeight == width);

        Press(page, "duplicateButton");
        // The copy goes right after the original, keeps its rotated size, and has a file of its
        // own.
        WaitFor(() => vm.ScannedItems.Count == 4 && vm.ScannedItems[1].PixelWidth == height);
        var copy = vm.ScannedItems[1];
        Assert.NotEqual(item.Path, copy.Path);

        Ui(() => grid().SelectedIndex = 1);
        Press(page, "deleteButton");
        WaitFor(() => vm.ScannedItems.Count == 3);
        Assert.DoesNotContain(copy, vm.ScannedItems);
        // Deleting removes both the item and its file.
        Assert.False(File.Exists(copy.Path));

        // Crop: the crop page opens on the selected item; Apply crops to its default selection
        // (two thirds of each side, centred) and goes back.
        Ui(() => grid().SelectedIndex = 0);
        Press(page, "cropButton");
        var crop = Assert.IsType<CropPage>(Page);
        // The crop page is ready once its selection is no longer empty.
        WaitFor(() => !crop.SelectionRect.IsEmpty);
        Press(crop, "ApplyButton");
        WaitFor(() => Page is ScannedItemsPage);
        Assert.Equal(3, vm.ScannedItems.Count);
        Assert.Same(item, vm.ScannedItems[0]);
        // Width and height are swapped because of the earlier rotation; for example, a page
        // rotated to 1100 × 850 ends near 733 × 566. ±2 allows for rounding.
        Assert.InRange(item.PixelWidth, height * 2 / 3 - 2, height * 2 / 3 + 2);
        Assert.InRange(item.PixelHeight, width * 2 / 3 - 2, width * 2 / 3 + 2);

        // Cancel goes back and leaves the item as it is.
        Ui(() => grid().SelectedIndex = 0);
        Press((Page)Page, "cropButton");
        Press(Assert.IsType<CropPage>(Page), "CancelButton");
        // Cancel navigates back with no wait needed.
        Assert.IsType<ScannedItemsPage>(Page);
        Assert.InRange(item.PixelWidth, height * 2 / 3 - 2, height * 2 / 3 + 2);
    }

    [Fact]
    public void SaveAsJpegFilesAndAsOnePdfToThePreferenceFolder()
    {
        var pref = App.AppState.AppPreferences;
        string folder = Directory.CreateDirectory(Path.Combine(home, "Letters")).FullName;
        Ui(() =>
        {
            // Save settings: base name "Letter" in the Letters folder, no prompt on save, items
            // kept after save, JPEG format.
            pref.DocBaseFilename = "Letter";
            pref.DefaultDocFolder = StorageFolder.GetFolderFromPathAsync(folder).AsTask().Result;
            pref.AlwaysPromptOnFileSave = false;
            pref.RemoveAfterSave = false;
            var settings = App.AppState.DocumentScanSettings;
            settings.FileType = settings.FileTypeCollection.First(t => t.Item1 == ScanFileType.Jpg);
        });
        var vm = ScanFromMainPage(ScanPreset.Document);
        var items = vm.ScannedItems.ToList();
        var page = (Page)Page;

        // Leaving with unsaved items asks first; the default answer stays.
        Press(page, "backButton");
        // The prompt text appeared on the console and the page did not change, so the default
        // answer keeps the user on the page.
        Assert.Contains(Text("UnsavedItemsPrompt"), output.ToString());
        Assert.Same(page, Page);

        Press(page, "saveButton");
        WaitFor(() => items.All(i => i.Saved));
        // Three files under one base name: the first is "Letter.jpg", then "Letter (2).jpg" and
        // "Letter (3).jpg".
        Assert.Equal(new[] { "Letter (2).jpg", "Letter (3).jpg", "Letter.jpg" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        // The second item was saved byte for byte as "Letter (2).jpg".
        Assert.Equal(File.ReadAllBytes(items[1].Path), File.ReadAllBytes(Path.Combine(folder, "Letter (2).jpg")));
        Assert.Equal(3, vm.ScannedItems.Count);

        Ui(() =>
        {
            // Now a single multi-page PDF, with the items removed once saved.
            pref.RemoveAfterSave = true;
            var settings = App.AppState.DocumentScanSettings;
            settings.FileType = settings.FileTypeCollection.First(t => t.Item1 == ScanFileType.PdfMultiPage);
        });
        Press(page, "saveButton");
        WaitFor(() => vm.ScannedItems.Count == 0);
        string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(folder, "Letter.pdf")));
        Assert.StartsWith("%PDF", pdf);
        // The trailing \r leaves "/Type /Pages" out of the count, so three matches mean one page
        // object per item.
        Assert.Equal(3, pdf.Split("/Type /Page\r").Length - 1);
        // Removed items lose their files as well.
        Assert.All(items, i => Assert.False(File.Exists(i.Path)));

        // Nothing unsaved is left: back goes to the main page without asking.
        output.GetStringBuilder().Clear();
        Press(page, "backButton");
        Assert.IsType<MainPage>(Page);
        Assert.DoesNotContain(Text("UnsavedItemsPrompt"), output.ToString());
    }

    [Fact]
    public void SuspendTerminateAndLaunchAgainKeepsTheUnsavedItems()
    {
        var vm = ScanFromMainPage(ScanPreset.Document);
        // Tuples compare by value, so the restored items can be checked field by field.
        var items = vm.ScannedItems.Select(i => (i.Guid, i.Path, i.PixelWidth)).ToList();

        // Suspending and then starting with no arguments relaunches the app, which reopens the
        // scan page with the saved items.
        Application.Suspend();
        Start();
        var restored = (ScanPageViewModel)Assert.IsType<ScannedItemsPage>(Page).DataContext;
        Assert.NotSame(vm, restored);
        Assert.Equal(items, restored.ScannedItems.Select(i => (i.Guid, i.Path, i.PixelWidth)));
        Assert.All(items, i => Assert.True(File.Exists(i.Path)));

        // An item whose file is gone is left out; the ones after it still come back.
        File.Delete(items[0].Path);
        Application.Suspend();
        Start();
        restored = (ScanPageViewModel)Assert.IsType<ScannedItemsPage>(Page).DataContext;
        Assert.Equal(items.Skip(1), restored.ScannedItems.Select(i => (i.Guid, i.Path, i.PixelWidth)));
    }

    [Fact]
    public void PickAScanFromAnotherAppThroughTheFilePicker()
    {
        // Launches the app as a file open picker for .jpg files.
        Start("--file-open-picker", ".jpg");
        var page = Assert.IsType<FilePickerPage>(Window.Current.Content);
        var vm = (ScanPageViewModel)page.DataContext;
        int before = vm.ScannedItems.Count;
        Press(page, "scanButton");
        WaitFor(() => !vm.IsScanning);
        // The photo preset (the selected one) scans the glass: one page.
        var scanned = Assert.Single(vm.ScannedItems.Skip(before));
        // The picker offers the scanned item under its GUID as the file id.
        Assert.True(page.FileOpenPickerUI.ContainsFile(scanned.Guid.ToString()));
    }
}
