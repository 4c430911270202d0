/*
 * Wraps a Windows MessageDialog so shared code can build a prompt from labels and Actions and
 * learn which button was chosen.
 */
using APIHelperInterface;
using System;
using System.Threading.Tasks;
using Windows.UI.Popups;

namespace APIHelper
{
    public class MessageDialogImpl : IMessageDialog
    {
        public MessageDialogImpl() : base()
        {
            // Starts with empty content; Content and Title are set afterwards through the
            // properties.
            backingfield = new MessageDialog("");
        }

        protected MessageDialog backingfield;
        public uint CancelCommandIndex 
        {
            get { return backingfield.CancelCommandIndex; }
            set { backingfield.CancelCommandIndex = value; }
        }
        public void AddCommand(string label, Action command) 
        {
            // Commands keep the order of AddCommand calls, which is what CancelCommandIndex and
            // DefaultCommandIndex count into. The handler ignores the invoked UICommand and only
            // runs the Action.
            backingfield.Commands.Add(new UICommand(label, new UICommandInvokedHandler((c) =>{command();})));
        }
        public string Content 
        {
            get { return backingfield.Content; }
            set { backingfield.Content = value; }
        }
        public uint DefaultCommandIndex
        {
            get { return backingfield.DefaultCommandIndex; }
            set { backingfield.DefaultCommandIndex = value; }
        }
        public string Title
        {
            get { return backingfield.Title; }
            set { backingfield.Title = value;  }
        }
        public async Task<string> ShowAsync() 
        {

           IUICommand c = await backingfield.ShowAsync();
           // Returns the chosen command's label, so two commands with the same label cannot be
           // told apart.
           return c.Label;

        }
    }
}
