/*
 * A settings control for editing the base filenames used for photos and documents and for choosing
 * the default folder for each. It is bound to the application state's preferences object. While
 * the user types, each filename box is marked valid or invalid and its caption is refreshed. When
 * a box loses focus, the trimmed text is saved to the preferences if it is non-empty and has no
 * invalid filename characters; otherwise the box goes back to the saved value. The folder buttons
 * show a folder picker, save any folder chosen, and then reopen the settings pane through the
 * dispatcher.
 */
using Data = GalvoLio.DataModel;
using GalvoLio.DataModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Windows.UI;
using Windows.UI.ApplicationSettings;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace GalvoLio
{
    public sealed partial class AppPreferences : UserControl
    {
        public AppPreferences(ApplicationState _appstate)
        {
            this.InitializeComponent();

            // The handlers below read the preferences back by casting DataContext, and they do
            // nothing if it is not a Data.AppPreferences.
            this.DataContext = _appstate.AppPreferences;
            // Both boxes start out valid, which also fills each caption from the stored
            // preferences.
            UpdateValid(this.PhotoFilenameTextBox, _appstate.AppPreferences, true);
            UpdateValid(this.DocFilenameTextBox, _appstate.AppPreferences, true);
        }

        /// <summary>
        /// Boxes are told apart by reference, so any box other than the photo box is treated as the
        /// document box.
        /// </summary>
        private void UpdateValid(TextBox textBox, Data.AppPreferences prefs, bool isValid)
        {
            if (textBox == this.PhotoFilenameTextBox)
            {
                prefs.SetPhotoFilenameValid(isValid);
                this.DefaultPhotoFilenameCaption.Text = prefs.PhotoBaseFilenameText;
            }
            else
            {
                prefs.SetDocFilenameValid(isValid);
                this.DefaultDocFilenameCaption.Text = prefs.DocBaseFilenameText;
            }
        }

        private void UpdateViewModel(TextBox textBox, Data.AppPreferences prefs)
        {
            if (textBox == this.PhotoFilenameTextBox)
            {
                prefs.PhotoBaseFilename = textBox.Text;
            }
            else
            {
                prefs.DocBaseFilename = textBox.Text;
            }
        }

        private void RevertText(TextBox textBox, Data.AppPreferences prefs)
        {
            // Restores the last saved value and marks it valid, so the caption no longer shows the
            // rejected text.
            textBox.Text = (textBox == this.PhotoFilenameTextBox ? prefs.PhotoBaseFilename : prefs.DocBaseFilename);
            UpdateValid(textBox, prefs, true);
        }

        private bool IsValidFilename(string filename)
        {
            // Only characters are checked here. An empty string has no invalid characters and
            // passes, so the lost-focus handler rejects empty text separately.
            return (filename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) == -1);
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            Data.AppPreferences prefs = this.DataContext as Data.AppPreferences;
            if ((textBox != null) && (prefs != null))
            {
                // Trimming comes before the checks, so text of only spaces becomes empty and is
                // reverted instead of being saved.
                textBox.Text = textBox.Text.Trim();
                if ((textBox.Text.Length > 0) && (IsValidFilename(textBox.Text)))
                {
                    UpdateViewModel(textBox, prefs);
                }
                else
                {
                    RevertText(textBox, prefs);
                }
            }
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                Data.AppPreferences prefs = this.DataContext as Data.AppPreferences;
                if (prefs != null)
                {
                    // Validity is updated on every keystroke, but the preferences change only when
                    // focus is lost, so a box can briefly show invalid text that is never saved.
                    UpdateValid(textBox, prefs, IsValidFilename(textBox.Text));
                }
            }
        }

        private async Task<StorageFolder> PromptFolderChangeAsync(
            Windows.Storage.Pickers.PickerLocationId startLocation,
            string settingsId,
            IList<string> filter)
        {
            StorageFolder folder = null;

            Data.AppPreferences appPreferences = this.DataContext as Data.AppPreferences;
            if (appPreferences != null)
            {
                FolderPicker folderPicker = new FolderPicker()
                {
                    SuggestedStartLocation = startLocation,
                    CommitButtonText = App.LoadString("FolderPickerButtonCaption"),
                    ViewMode = PickerViewMode.List,
                    SettingsIdentifier = settingsId,
                };
                // Each extension is added to the picker's file type filter, for example ".jpg" for
                // photos.
                foreach (string fileType in filter)
                {
                    folderPicker.FileTypeFilter.Add(fileType);
                }
                // The picker returns null if the user cancels, and folder also stays null when
                // there is no preferences object.
                folder = await folderPicker.PickSingleFolderAsync();
            }
            return folder;
        }

        private async void OnPhotoFolderClick(object sender, RoutedEventArgs args)
        {
            Data.AppPreferences appPreferences = this.DataContext as Data.AppPreferences;
            if (appPreferences != null)
            {
                StorageFolder folder = await this.PromptFolderChangeAsync(
                    PickerLocationId.PicturesLibrary,
                    "SaveImages",
                new string[] { ".jpg" });

                // A cancelled pick leaves the existing default photo folder unchanged.
                if (folder != null)
                {
                    appPreferences.DefaultPhotoFolder = folder;
                }

                // Reopening the settings pane is queued on the UI dispatcher after the picker
                // closes. The returned operation is not awaited, so the handler finishes without
                // waiting for the pane.
                TurnOffWarnings.NoWarning(this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                    () =>
                    {
                        SettingsPane.Show();
                    }));
            }
        }

        private async void OnDocFolderClick(object sender, RoutedEventArgs args)
        {
            Data.AppPreferences appPreferences = this.DataContext as Data.AppPreferences;
            if (appPreferences != null)
            {
                // Same flow as the photo button, but it starts in the Documents library and uses
                // its own picker settings identifier.
                StorageFolder folder = await this.PromptFolderChangeAsync(
                    PickerLocationId.DocumentsLibrary,
                    "SaveDocs",
                new string[] { ".pdf" });

                if (folder != null)
                {
                    // A null folder, meaning the pick was cancelled, keeps the current default
                    // document folder.
                    appPreferences.DefaultDocFolder = folder;
                }

                TurnOffWarnings.NoWarning(this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                    () =>
                    {
                        SettingsPane.Show();
                    }));
            }
        }
    }
}
