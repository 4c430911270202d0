// Stand-in for the Windows.UI.Xaml types that the attached behaviours and view models use: a dependency property value store, elements with their events, no layout or drawing.
using System;
using System.Collections.Generic;
using System.IO;
using SkiaSharp;
using Windows.Foundation;
using Windows.UI.Xaml.Input;

namespace Windows.UI.Xaml
{
    public enum Visibility { Visible = 0, Collapsed = 1 }
    public enum FocusState { Unfocused = 0, Pointer = 1, Keyboard = 2, Programmatic = 3 }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public sealed partial class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public partial class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue; PropertyChangedCallback = propertyChangedCallback;
        }
        public object DefaultValue { get; }
        public PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public sealed partial class DependencyProperty
    {
        DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name; PropertyType = propertyType; OwnerType = ownerType; Metadata = metadata ?? new PropertyMetadata(null);
        }
        internal string Name { get; }
        internal Type PropertyType { get; }
        internal Type OwnerType { get; }
        internal PropertyMetadata Metadata { get; }

        public PropertyMetadata GetMetadata(Type forType) => Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) =>
            new DependencyProperty(name, propertyType, ownerType, typeMetadata);

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata) =>
            new DependencyProperty(name, propertyType, ownerType, defaultMetadata);
    }

    /// <summary>Keeps the values set on it; a change of value calls the property's change callback.</summary>
    public partial class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        /// <summary>
        /// Only a local value or the registered default is returned; unlike Windows, no style,
        /// binding, template, inherited or animated value is looked up.
        /// </summary>
        public object GetValue(DependencyProperty dp) => _values.TryGetValue(dp, out var v) ? v : dp.Metadata.DefaultValue;

        public void SetValue(DependencyProperty dp, object value)
        {
            if (value != null && !dp.PropertyType.IsInstanceOfType(value))
                throw new ArgumentException("Value of type " + value.GetType() + " does not suit property " + dp.Name);
            object old = GetValue(dp);
            _values[dp] = value;
            if (!Equals(old, value))
                dp.Metadata.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }

    }

    public partial class RoutedEventArgs
    {
        public object OriginalSource { get; set; }
    }

    public partial class UIElement : DependencyObject
    {
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event TappedEventHandler Tapped;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
    }

    public partial class FrameworkElement : UIElement
    {
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public DependencyObject Parent { get; internal set; }
        public object Tag { get; set; }
    }

    /// <summary>The stand-in window: a 1366 x 768 screen.</summary>
    public sealed partial class Window
    {
        public static Window Current { get; } = new Window();
        public Rect Bounds { get; } = new Rect(0, 0, 1366, 768);
    }

    /// <summary>Visual states come from control templates, which the stand-in does not load: there is none to go to.</summary>
    public partial class VisualStateManager : DependencyObject
    {
        public static bool GoToState(Controls.Control control, string stateName, bool useTransitions) => false;
    }
}

namespace Windows.UI.Xaml.Input
{
    public delegate void KeyEventHandler(object sender, KeyRoutedEventArgs e);
    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public sealed partial class KeyRoutedEventArgs : RoutedEventArgs
    {
        public Windows.System.VirtualKey Key { get; internal set; }
        public Windows.UI.Core.CorePhysicalKeyStatus KeyStatus { get; internal set; }
        public bool Handled { get; set; }
    }

    public sealed partial class TappedRoutedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace Windows.UI.Core
{
    public partial struct CorePhysicalKeyStatus
    {
        public bool IsKeyReleased;
    }
}

namespace Windows.System
{
    /// <summary>
    /// Only two keys are named here, whereas Windows names every key.
    /// </summary>
    public enum VirtualKey { None = 0, Enter = 13 }
}

namespace Windows.UI.Xaml.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public partial class Control : FrameworkElement
    {
        public FocusState FocusState { get; private set; }

        /// <summary>
        /// Always succeeds, raises neither GotFocus nor LostFocus, and leaves the control that had
        /// focus with its FocusState; Windows returns false when the control cannot take focus, and
        /// moves focus with those events.
        /// </summary>
        public bool Focus(FocusState value)
        {
            if (value == FocusState.Unfocused) throw new ArgumentException("Focus needs a focus state other than Unfocused");
            FocusState = value;
            return true;
        }
    }

    public partial class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public partial class ToolTip : ContentControl { }

    public static partial class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), new PropertyMetadata(null));
        public static void SetToolTip(DependencyObject element, object value) => element.SetValue(ToolTipProperty, value);
    }

    public partial class Button : Primitives.ButtonBase { }

    public sealed partial class TextChangedEventArgs : RoutedEventArgs { }

    /// <summary>Setting Text to another value raises TextChanged.</summary>
    public partial class TextBox : Control
    {
        string _text = "";
        public event TextChangedEventHandler TextChanged;
        public string Text
        {
            get => _text;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (value == _text) return;
                _text = value;
                // Raised synchronously inside the setter, whereas Windows raises TextChanged
                // asynchronously.
                TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
            }
        }
    }

    public partial class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList<object> removedItems, IList<object> addedItems)
        {
            RemovedItems = removedItems; AddedItems = addedItems;
        }
        public IList<object> AddedItems { get; }
        public IList<object> RemovedItems { get; }
    }

    public sealed partial class ItemClickEventArgs : RoutedEventArgs
    {
        public object ClickedItem { get; internal set; }
    }

    public partial class ItemsControl : Control
    {
        public IList<object> Items { get; } = new List<object>();
    }

    public partial class ListViewBase : Primitives.Selector
    {
        public event ItemClickEventHandler ItemClick;
        public bool IsItemClickEnabled { get; set; }
    }

    public partial class ListView : ListViewBase { }
    public partial class GridView : ListViewBase { }
    public partial class ListBox : Primitives.Selector { }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public partial class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
    }

    /// <summary>Setting SelectedIndex to another value raises SelectionChanged with the items it adds and removes.</summary>
    public partial class Selector : ItemsControl
    {
        int _selectedIndex = -1;
        public event SelectionChangedEventHandler SelectionChanged;
        public object SelectedItem { get => _selectedIndex >= 0 ? Items[_selectedIndex] : null; set => SelectedIndex = Items.IndexOf(value); }
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value < -1 || value >= Items.Count) throw new ArgumentOutOfRangeException(nameof(value));
                if (value == _selectedIndex) return;
                var removed = _selectedIndex >= 0 ? new List<object> { Items[_selectedIndex] } : new List<object>();
                _selectedIndex = value;
                var added = value >= 0 ? new List<object> { Items[value] } : new List<object>();
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
            }
        }
    }
}

namespace Windows.UI.Xaml.Media
{
    public partial class ImageSource : DependencyObject { }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    [Flags]
    public enum BitmapCreateOptions { None = 0, IgnoreImageCache = 8 }

    public partial class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    /// <summary>
    /// Setting UriSource to a file (file: or ms-appx:/// beside the program) that decodes sets the
    /// pixel size and raises ImageOpened; no pixels are kept.
    /// </summary>
    public sealed partial class BitmapImage : BitmapSource
    {
        Uri _uriSource;

        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public event RoutedEventHandler ImageOpened;
        public BitmapCreateOptions CreateOptions { get; set; }
        public int DecodePixelHeight { get; set; }
        public int DecodePixelWidth { get; set; }

        public Uri UriSource
        {
            get => _uriSource;
            set
            {
                _uriSource = value;
                string path = value == null || !value.IsAbsoluteUri ? null
                    : value.IsFile ? value.LocalPath
                    : value.Scheme == "ms-appx" ? Path.Combine(AppContext.BaseDirectory, value.AbsolutePath.TrimStart('/')) : null;
                // A missing or undecodable file ends silently, whereas Windows would raise
                // ImageFailed, which this stub does not declare.
                if (path == null || !File.Exists(path)) return;
                // The file is read synchronously in the setter, so with the Uri constructor
                // ImageOpened fires before any handler can be added, whereas Windows opens the
                // image asynchronously; DecodePixelWidth and DecodePixelHeight are not used,
                // though Windows decodes at that size.
                using (var codec = SKCodec.Create(path))
                {
                    if (codec == null) return;
                    PixelWidth = codec.Info.Width;
                    PixelHeight = codec.Info.Height;
                }
                ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }
}
