// Stand-in for the Windows.UI.Xaml controls that the app's pages and flyouts use: plain classes, no layout or drawing; the host raises Loaded and Unloaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace Windows.UI.Xaml
{
    public partial class UIElement
    {
        static UIElement _focused;

        public Visibility Visibility { get; set; }

        /// <summary>Focus moves here from the element that had it: LostFocus on that one, then GotFocus here.</summary>
        internal void TakeFocus()
        {
            var old = _focused;
            if (old == this) return;
            _focused = this;
            old?.LostFocus?.Invoke(old, new RoutedEventArgs { OriginalSource = old });
            GotFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public partial class FrameworkElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        object _dataContext;

        /// <summary>Setting it updates the one-way bindings that take their source from it.</summary>
        public object DataContext { get => _dataContext; set { _dataContext = value; Bind(this); } }

        /// <summary>An element named (x:Name) in the XAML loaded into this one.</summary>
        public object FindName(string name) => Names.TryGetValue(name, out var element) ? element : null;

        /// <summary>
        /// Raises Loaded (or Unloaded) on an element that enters (or leaves) the window and on each
        /// element within it, parents first, when the UI thread gets to it, as after a layout pass.
        /// </summary>
        internal static void SetLoaded(object root, bool loaded)
        {
            if (root != null)
                Window.Current.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => Raise(root, loaded));
        }

        static void Raise(object element, bool loaded)
        {
            if (element is FrameworkElement fe)
                (loaded ? fe.Loaded : fe.Unloaded)?.Invoke(fe, new RoutedEventArgs { OriginalSource = fe });
            foreach (var child in Children(element)) Raise(child, loaded);
        }

        static IEnumerable<object> Children(object element) =>
            (element is Panel panel ? panel.Children.ToArray<object>()
                : new[] { (element as ContentControl)?.Content ?? (element as UserControl)?.Content ?? (element as ContentPresenter)?.Content ?? (element as Popup)?.Child })
            .Where(c => c != null);
    }
}

namespace Windows.UI.Xaml.Controls
{
    public partial class UserControl
    {
        public UIElement Content { get; set; }
    }

    public partial class ContentPresenter : FrameworkElement
    {
        public object Content { get; set; }
    }

    public partial class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    /// <summary>Its children know it as their Parent.</summary>
    public sealed partial class UIElementCollection : Collection<UIElement>
    {
        readonly Panel _owner;
        internal UIElementCollection(Panel owner) { _owner = owner; }
        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            if (item is FrameworkElement fe) fe.Parent = _owner;
        }
    }

    public partial class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
    }

    public partial class StackPanel : Panel { }
    public partial class Grid : Panel { }

    /// <summary>Items follows ItemsSource, and its changes when it is an observable collection.</summary>
    public partial class ItemsControl
    {
        object _itemsSource;

        public string DisplayMemberPath { get; set; }

        public object ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnItemsSourceChanged;
                _itemsSource = value;
                if (value is INotifyCollectionChanged source) source.CollectionChanged += OnItemsSourceChanged;
                OnItemsSourceChanged(value, null);
            }
        }

        void OnItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items.Clear();
            foreach (var item in (_itemsSource as IEnumerable) ?? new object[0]) Items.Add(item);
        }
    }

    public partial class ComboBox : Selector { }

    public partial class Frame
    {
        /// <summary>The back stack and the current page, a line each: page type, parameter type, parameter (basic types only, as in Windows).</summary>
        public string GetNavigationState() =>
            string.Join("\n", back_.Reverse().Append(new KeyValuePair<Type, object>(CurrentSourcePageType, parameter_))
                .Select(e => e.Key.AssemblyQualifiedName + "\t" + e.Value?.GetType().FullName + "\t" + Convert.ToString(e.Value, CultureInfo.InvariantCulture)));

        /// <summary>Restores the stacks and shows the current page again (NavigationMode.Refresh).</summary>
        public void SetNavigationState(string navigationState)
        {
            var entries = navigationState.Split('\n').Select(line => line.Split('\t')).Select(f => new KeyValuePair<Type, object>(Type.GetType(f[0]),
                f[1] == "" ? null : Convert.ChangeType(f[2], Type.GetType(f[1]), CultureInfo.InvariantCulture))).ToList();
            back_.Clear();
            forward_.Clear();
            foreach (var entry in entries.Take(entries.Count - 1)) back_.Push(entry);
            Show(entries.Last().Key, entries.Last().Value, Navigation.NavigationMode.Refresh);
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public partial class ButtonBase
    {
        internal void OnClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    /// <summary>An open popup is one of the window's open popups; opening and closing load and unload its child.</summary>
    public sealed partial class Popup : FrameworkElement
    {
        bool _isOpen;

        public UIElement Child { get; set; }
        public bool IsLightDismissEnabled { get; set; }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                if (value == _isOpen) return;
                _isOpen = value;
                if (value) Window.Current.OpenPopups.Add(this); else Window.Current.OpenPopups.Remove(this);
                SetLoaded(Child, value);
            }
        }
    }
}

namespace Windows.UI.Xaml.Automation.Peers
{
    /// <summary>What a user does to an element, for UI automation: focus it.</summary>
    public partial class FrameworkElementAutomationPeer
    {
        public FrameworkElementAutomationPeer(FrameworkElement owner) { Owner = owner; }
        public UIElement Owner { get; }
        public void SetFocus() => Owner.TakeFocus();
    }

    /// <summary>... and press a button.</summary>
    public partial class ButtonAutomationPeer : FrameworkElementAutomationPeer
    {
        public ButtonAutomationPeer(Button owner) : base(owner) { }
        public void Invoke() => ((ButtonBase)Owner).OnClick();
    }
}

namespace Windows.UI.Xaml.Media
{
    public static partial class VisualTreeHelper
    {
        public static IReadOnlyList<Popup> GetOpenPopups(Window window) => window.OpenPopups.ToList();
    }
}

namespace Windows.UI.ApplicationSettings
{
    public sealed partial class SettingsPane
    {
        /// <summary>A new app starts with a pane that no handler asks commands of.</summary>
        internal void Open() => CommandsRequested = null;
    }
}

namespace Windows.UI.Xaml.Data
{
    public partial interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);
        object ConvertBack(object value, Type targetType, object parameter, string language);
    }
}

namespace Windows.UI.Text
{
    public partial struct FontWeight
    {
        public ushort Weight;
    }

    public static partial class FontWeights
    {
        public static FontWeight SemiLight => new FontWeight { Weight = 350 };
        public static FontWeight SemiBold => new FontWeight { Weight = 600 };
    }
}
