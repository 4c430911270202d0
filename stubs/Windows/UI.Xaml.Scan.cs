// Stand-in for the Windows.UI.Xaml parts that the scan, crop and file picker pages use: element sizes without layout (set Width/Height, a page the window, an image what its source decodes to), shapes, brushes, the semantic zoom, selection modes.
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI
{
    public partial struct Color
    {
        public byte A, R, G, B;
    }

    public static partial class Colors
    {
        public static Color Transparent => new Color { A = 0, R = 255, G = 255, B = 255 };
        public static Color White => new Color { A = 255, R = 255, G = 255, B = 255 };
        public static Color Black => new Color { A = 255 };
    }
}

namespace Windows.UI.ViewManagement
{
    /// <summary>The crop page imports this namespace but calls nothing of it.</summary>
    public sealed partial class ApplicationView { }
}

namespace Windows.UI.Input
{
    public partial struct ManipulationDelta
    {
        public Point Translation;
    }
}

namespace Windows.UI.Core
{
    /// <summary>The window of the app's UI thread: the stand-in window's bounds.</summary>
    public sealed partial class CoreWindow
    {
        /// <summary>
        /// A new object on every call and on any thread; UWP returns the thread's one CoreWindow,
        /// or null on a thread that has none.
        /// </summary>
        public static CoreWindow GetForCurrentThread() => new CoreWindow();
        public Rect Bounds => Windows.UI.Xaml.Window.Current.Bounds;
    }
}

namespace Windows.Graphics.Display
{
    public enum ResolutionScale { Invalid = 0, Scale100Percent = 100, Scale140Percent = 140, Scale180Percent = 180 }

    /// <summary>The stand-in display is at scale 100% (96 logical DPI).</summary>
    public static partial class DisplayProperties
    {
        /// <summary>
        /// Fixed at 100% here; UWP reports the scale of the display that the app is actually on.
        /// </summary>
        public static ResolutionScale ResolutionScale => ResolutionScale.Scale100Percent;
    }
}

namespace Windows.UI.Xaml
{
    public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2, Stretch = 3 }
    public enum VerticalAlignment { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }

    [Flags]
    public enum ManipulationModes { None = 0, TranslateX = 1, TranslateY = 2, System = 65536 }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public sealed partial class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size PreviousSize { get; }
        public Size NewSize { get; }
    }

    public partial class UIElement
    {
        public ManipulationModes ManipulationMode { get; set; } = ManipulationModes.System;
        public Transform RenderTransform { get; set; }
    }

    /// <summary>
    /// The actual size is the one its measure gives (the set Width and Height, 0 where unset); an
    /// element gets it when it is loaded, and SizeChanged when it differs from the one before.
    /// </summary>
    public partial class FrameworkElement
    {
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));

        Size _laidOut;

        /// <summary>
        /// Size is taken and SizeChanged raised only when the element loads; UWP raises SizeChanged
        /// after any layout pass that changes the size.
        /// </summary>
        public FrameworkElement() { Loaded += (s, e) => LayOut(); }

        public event SizeChangedEventHandler SizeChanged;

        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
        /// <summary>
        /// Read live from Measure, not from the last layout pass as in UWP, so it follows a new
        /// Width at once.
        /// </summary>
        public double ActualWidth => Measure().Width;
        public double ActualHeight => Measure().Height;
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        /// <summary>
        /// Only the set Width and Height, or 0; UWP measures against the available space and the
        /// children, so a stretched or unsized element gets its real extent.
        /// </summary>
        internal virtual Size Measure() => new Size(double.IsNaN(Width) ? 0 : Width, double.IsNaN(Height) ? 0 : Height);

        void LayOut()
        {
            Size previous = _laidOut, size = Measure();
            _laidOut = size;
            if (size.Width != previous.Width || size.Height != previous.Height)
                SizeChanged?.Invoke(this, new SizeChangedEventArgs(previous, size) { OriginalSource = this });
        }
    }
}

namespace Windows.UI.Xaml.Input
{
    public sealed partial class ManipulationStartedRoutedEventArgs : RoutedEventArgs
    {
        public Point Position { get; internal set; }
    }

    public sealed partial class ManipulationDeltaRoutedEventArgs : RoutedEventArgs
    {
        public Windows.UI.Input.ManipulationDelta Delta { get; internal set; }
    }

    public sealed partial class ManipulationCompletedRoutedEventArgs : RoutedEventArgs { }
}

namespace Windows.UI.Xaml.Media
{
    public partial class Brush : DependencyObject { }

    public sealed partial class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public partial class Transform : DependencyObject { }

    public sealed partial class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace Windows.UI.Xaml.Shapes
{
    public partial class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
    }

    public sealed partial class Ellipse : Shape { }
}

namespace Windows.UI.Xaml.Controls
{
    public enum ListViewSelectionMode { None = 0, Single = 1, Multiple = 2, Extended = 3 }
    public enum SelectionMode { Single = 0, Multiple = 1, Extended = 2 }

    public partial class Control
    {
        protected virtual void OnManipulationStarted(ManipulationStartedRoutedEventArgs e) { }
        protected virtual void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e) { }
        protected virtual void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e) { }
    }

    /// <summary>A page fills the window.</summary>
    public partial class Page
    {
        internal override Size Measure() => new Size(Window.Current.Bounds.Width, Window.Current.Bounds.Height);
    }

    public partial class Frame
    {
        public int BackStackDepth => back_.Count;
    }

    public partial class Panel
    {
        public Brush Background { get; set; }
    }

    public partial class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty =
            DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
        public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
    }

    /// <summary>
    /// Measures as its source decodes (DecodePixelHeight or DecodePixelWidth keeping the aspect);
    /// ImageOpened follows, on the UI thread, once the source is open.
    /// </summary>
    public sealed partial class Image : FrameworkElement
    {
        ImageSource _source;

        public event RoutedEventHandler ImageOpened;

        public ImageSource Source
        {
            get => _source;
            set
            {
                _source = value;
                if (!(value is BitmapImage bitmap)) return;
                if (bitmap.PixelHeight > 0) Opened();
                else bitmap.ImageOpened += (s, e) => { if (_source == bitmap) Opened(); };
            }
        }

        void Opened() => Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this }));

        internal override Size Measure()
        {
            var bitmap = _source as BitmapImage;
            // Once the bitmap has pixels, a Width or Height set on the image is ignored, whereas
            // in UWP an explicit Width or Height still fixes the element's size.
            if (bitmap == null || bitmap.PixelHeight == 0) return base.Measure();
            double aspect = (double)bitmap.PixelWidth / bitmap.PixelHeight;
            if (bitmap.DecodePixelHeight > 0) return new Size(bitmap.DecodePixelHeight * aspect, bitmap.DecodePixelHeight);
            if (bitmap.DecodePixelWidth > 0) return new Size(bitmap.DecodePixelWidth, bitmap.DecodePixelWidth / aspect);
            return new Size(bitmap.PixelWidth, bitmap.PixelHeight);
        }
    }

    public partial class ItemsControl
    {
        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item) { }
    }

    public partial class GridViewItem : ContentControl { }

    /// <summary>The items a multiple selection holds (the stand-in raises no SelectionChanged for them).</summary>
    public partial class ListViewBase : ISemanticZoomInformation
    {
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;
        public IList<object> SelectedItems { get; } = new List<object>();

        public bool IsActiveView { get; set; }
        public bool IsZoomedInView { get; set; }
        public SemanticZoom SemanticZoomOwner { get; set; }
        /// <summary>
        /// These six members do nothing here; in UWP they carry out a semantic zoom view change,
        /// such as MakeVisible bringing the item into view.
        /// </summary>
        public void InitializeViewChange() { }
        public void CompleteViewChange() { }
        public void MakeVisible(SemanticZoomLocation item) { }
        public void StartViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination) { }
        public void StartViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination) { }
        public void CompleteViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination) { }
        public void CompleteViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination) { }
    }

    public partial class ListBox
    {
        public SelectionMode SelectionMode { get; set; }
        public IList<object> SelectedItems { get; } = new List<object>();
    }

    public sealed partial class SemanticZoomLocation
    {
        public object Item { get; set; }
    }

    public partial interface ISemanticZoomInformation
    {
        bool IsActiveView { get; set; }
        bool IsZoomedInView { get; set; }
        SemanticZoom SemanticZoomOwner { get; set; }
        void InitializeViewChange();
        void CompleteViewChange();
        void MakeVisible(SemanticZoomLocation item);
        void StartViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination);
        void StartViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination);
        void CompleteViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination);
        void CompleteViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination);
    }

    /// <summary>Holds its two views; the zoomed-in one is shown.</summary>
    public sealed partial class SemanticZoom : Control
    {
        public ISemanticZoomInformation ZoomedInView { get; set; }
        public ISemanticZoomInformation ZoomedOutView { get; set; }
    }
}
