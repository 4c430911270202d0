// Stand-in for Windows.UI.Popups: a message dialog prints itself on standard output and takes its default command, as a user pressing Enter would.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;

namespace Windows.UI.Popups
{
    public delegate void UICommandInvokedHandler(IUICommand command);

    public partial interface IUICommand
    {
        string Label { get; set; }
        UICommandInvokedHandler Invoked { get; set; }
        object Id { get; set; }
    }

    public partial class UICommand : IUICommand
    {
        public UICommand() { }
        public UICommand(string label) { Label = label; }
        public UICommand(string label, UICommandInvokedHandler action) { Label = label; Invoked = action; }
        public UICommand(string label, UICommandInvokedHandler action, object commandId) { Label = label; Invoked = action; Id = commandId; }

        public string Label { get; set; }
        public UICommandInvokedHandler Invoked { get; set; }
        public object Id { get; set; }
    }

    public sealed partial class MessageDialog
    {
        public MessageDialog(string content) { Content = content; }
        public MessageDialog(string content, string title) { Content = content; Title = title; }

        public string Title { get; set; } = "";
        public string Content { get; set; }
        /// <summary>
        /// Windows takes at most three commands on the desktop; this list takes any number.
        /// </summary>
        public IList<IUICommand> Commands { get; } = new List<IUICommand>();
        public uint DefaultCommandIndex { get; set; }
        public uint CancelCommandIndex { get; set; } = uint.MaxValue;

        /// <summary>
        /// Prints the dialog, then chooses the default command (a "Close" command when there is none)
        /// and invokes its handler.
        /// </summary>
        public IAsyncOperation<IUICommand> ShowAsync() => AsyncInfo.Now(() =>
        {
            var commands = Commands.Count > 0 ? Commands : new List<IUICommand> { new UICommand("Close") };
            // Windows waits for the user's choice, but here the default is taken at once, and an
            // index past the end picks the first command.
            int chosen = DefaultCommandIndex < commands.Count ? (int)DefaultCommandIndex : 0;
            Console.WriteLine("[MessageDialog] " + Title);
            Console.WriteLine(Content);
            for (int i = 0; i < commands.Count; i++)
                Console.WriteLine("  [" + commands[i].Label + "]" + (i == chosen ? " (default)" : ""));
            Console.WriteLine("-> " + commands[chosen].Label);
            commands[chosen].Invoked?.Invoke(commands[chosen]);
            return commands[chosen];
        });
    }
}
