// Stand-in for Windows.UI.ApplicationSettings: showing the settings pane asks for its commands and prints them on standard output.
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Popups;

namespace Windows.UI.ApplicationSettings
{
    public sealed partial class SettingsCommand : IUICommand
    {
        public SettingsCommand(object settingsCommandId, string label, UICommandInvokedHandler handler)
        {
            Id = settingsCommandId; Label = label; Invoked = handler;
        }

        public string Label { get; set; }
        public UICommandInvokedHandler Invoked { get; set; }
        public object Id { get; set; }
    }

    public sealed partial class SettingsPaneCommandsRequest
    {
        public IList<SettingsCommand> ApplicationCommands { get; } = new List<SettingsCommand>();
    }

    public sealed partial class SettingsPaneCommandsRequestedEventArgs
    {
        public SettingsPaneCommandsRequest Request { get; } = new SettingsPaneCommandsRequest();
    }

    public sealed partial class SettingsPane
    {
        static readonly SettingsPane current_ = new SettingsPane();

        /// <summary>
        /// One static pane serves the whole process here, whatever the view, while Windows gives
        /// each view its own pane.
        /// </summary>
        public static SettingsPane GetForCurrentView() => current_;

        public event TypedEventHandler<SettingsPane, SettingsPaneCommandsRequestedEventArgs> CommandsRequested;

        /// <summary>Raises CommandsRequested and prints the commands of the pane; none is chosen.</summary>
        public static void Show()
        {
            var args = new SettingsPaneCommandsRequestedEventArgs();
            current_.CommandsRequested?.Invoke(current_, args);
            // The labels go to standard output in place of the settings flyout that Windows opens.
            Console.WriteLine("[SettingsPane]");
            foreach (var c in args.Request.ApplicationCommands) Console.WriteLine("  [" + c.Label + "]");
        }
    }
}
