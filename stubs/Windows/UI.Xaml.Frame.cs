// Stand-in for Windows.UI.Xaml.Controls.Frame and Page and Windows.UI.Xaml.Navigation: Navigate creates the page, sets Content and calls OnNavigatedTo.
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode { New = 0, Back = 1, Forward = 2, Refresh = 3 }

    public sealed partial class NavigationEventArgs
    {
        internal NavigationEventArgs(object content, object parameter, Type sourcePageType, NavigationMode mode)
        {
            Content = content; Parameter = parameter; SourcePageType = sourcePageType; NavigationMode = mode;
        }

        public object Content { get; }
        public object Parameter { get; }
        public Type SourcePageType { get; }
        public NavigationMode NavigationMode { get; }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public partial class UserControl : Control { }

    public partial class Page : UserControl
    {
        public Frame Frame { get; internal set; }
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
    }

    /// <summary>Keeps a back and a forward stack of (page type, parameter); each visit creates a new page.</summary>
    public partial class Frame : ContentControl
    {
        readonly Stack<KeyValuePair<Type, object>> back_ = new Stack<KeyValuePair<Type, object>>();
        readonly Stack<KeyValuePair<Type, object>> forward_ = new Stack<KeyValuePair<Type, object>>();
        object parameter_;

        public Type CurrentSourcePageType { get; private set; }

        public bool Navigate(Type sourcePageType) => Navigate(sourcePageType, null);

        public bool Navigate(Type sourcePageType, object parameter)
        {
            if (CurrentSourcePageType != null) back_.Push(new KeyValuePair<Type, object>(CurrentSourcePageType, parameter_));
            forward_.Clear();
            Show(sourcePageType, parameter, NavigationMode.New);
            // Always true in this stub; in UWP, Navigate returns false when the navigation is
            // cancelled.
            return true;
        }

        public void GoBack()
        {
            var entry = back_.Pop();
            forward_.Push(new KeyValuePair<Type, object>(CurrentSourcePageType, parameter_));
            Show(entry.Key, entry.Value, NavigationMode.Back);
        }

        public void GoForward()
        {
            var entry = forward_.Pop();
            back_.Push(new KeyValuePair<Type, object>(CurrentSourcePageType, parameter_));
            Show(entry.Key, entry.Value, NavigationMode.Forward);
        }

        void Show(Type type, object parameter, NavigationMode mode)
        {
            object content = Activator.CreateInstance(type), shown = Content;
            if (Content is Page old) old.OnNavigatedFrom(new NavigationEventArgs(content, parameter, type, mode));
            if (content is Page page) page.Frame = this;
            Content = content;
            CurrentSourcePageType = type;
            parameter_ = parameter;
            if (content is Page p) p.OnNavigatedTo(new NavigationEventArgs(content, parameter, type, mode));
            // Loading follows only when this frame is itself the window's content, unlike UWP,
            // where a page in any frame of the live tree is loaded.
            if (Window.Current.Content == this) { FrameworkElement.SetLoaded(shown, false); FrameworkElement.SetLoaded(content, true); }
        }
    }
}
