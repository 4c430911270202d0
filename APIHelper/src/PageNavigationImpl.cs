/*
 * Drives navigation in a XAML Frame that it creates itself, translating string page keys into page
 * types through the dictionary supplied at construction. The Frame is handed out as an object so
 * the host can place it in its UI.
 */
using APIHelperInterface;
using APIHelper;
using Windows.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage.Streams;
using System.Diagnostics;
using Windows.UI.ApplicationSettings;

namespace APIHelper
{
    public class PageNavigationImpl : IPageNavigation
    {
        protected Frame backingfield;
        protected Dictionary<string, Type> _pageTypes;
        public PageNavigationImpl(Dictionary<string, Type> pageTypes)
        {
            backingfield = new Frame();
            _pageTypes = pageTypes;
        }
        public void GoBack() 
        {
            backingfield.GoBack();
        }
        public void GoForward()
        {
            backingfield.GoForward();
        }
        public bool Navigate(string sourcePage)
        {
            // An unknown key returns false without touching the Frame, because && short-circuits
            // before the dictionary index that would throw.
            return _pageTypes.ContainsKey(sourcePage) && backingfield.Navigate(_pageTypes[sourcePage]);
        }
        public bool Navigate(string sourcePage, object parameter)
        {
            return _pageTypes.ContainsKey(sourcePage) && backingfield.Navigate(_pageTypes[sourcePage], parameter);
        }
        public Type CurrentSourcePageType
        {
            get { return backingfield.CurrentSourcePageType; }
        }
        public Object Frame
        {
            get { return backingfield; }
        }

        public void ShowSettingsPane()
        {
            // Unsnap does nothing, so the pane is shown in whatever view state the app is in.
            Unsnap();

            try
            {
                SettingsPane.Show();
            }
            catch (Exception ex)
            {
                // may replace with message dialog, but don't want to do them recursively
                Debug.WriteLine("ShowSettingsPane failed:" + ex.Message);
            }
        }

        public void Unsnap()
        {
            // dropping ability to control snap state
        }

        public string CurrentSourcePageLabel
        {
            get
            {
                // Reverse lookup from the current page type to its key. If several keys share a
                // type, the first enumerated wins; before any navigation or for an unmapped type
                // the result is "".
                return _pageTypes.ContainsValue(CurrentSourcePageType) ? _pageTypes.First(kv => kv.Value == CurrentSourcePageType).Key : "";
            }
        }
    }
}
