/*
 * Lets the user drag a rectangular crop selection over a scanned image, then crops the image at
 * its full pixel resolution. The selection lives in _tracker in on-screen canvas units, and
 * UpdateCornerCoordinates copies it to the four corner handles and to SelectionRect. LoadState
 * picks the item and any saved crop, kept in original-pixel units. OnNavigatedTo reads the file's
 * oriented pixel size, and CropImage_ImageOpened converts between the two scales once the
 * displayed image has a size. Manipulation events move one corner or the whole rectangle and
 * commit to _tracker only when the drag ends; Apply scales _tracker back to pixels and calls Crop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;
using Windows.UI.ViewManagement;
using WelreVik;

using GalvoLio.Common;
using GalvoLio.DataModel;

namespace GalvoLio
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class CropPage : LayoutAwarePage
    {
        /// <summary>
        /// Each handle is shifted back by half this value, so its centre sits exactly on a corner
        /// of the selection.
        /// </summary>
        private const int CornerDiameter = 30;
        /// <summary>
        /// Smallest width and height, in canvas units, that a corner drag can shrink the selection
        /// to.
        /// </summary>
        private const int MinTracker = 15;

        /// <summary>
        /// Translation summed since the current drag began; it is reset at each start and applied
        /// to _tracker's committed edges.
        /// </summary>
        private Point _trackPoint;
        /// <summary>
        /// Committed selection in TrackerCanvas coordinates; it changes only when a drag completes
        /// or the image is laid out again, and stays empty until the first ImageOpened.
        /// </summary>
        private Rect _tracker = Rect.Empty;
        private TrackMode _trackingMode = TrackMode.None;
        private readonly Ellipse _topLeft = CreateTrackerCircle();
        private readonly Ellipse _topRight = CreateTrackerCircle();
        private readonly Ellipse _bottomLeft = CreateTrackerCircle();
        private readonly Ellipse _bottomRight = CreateTrackerCircle();
        /// <summary>
        /// Crop restored from page state, in original image pixels; it is held until the image
        /// opens, then converted to canvas units and cleared.
        /// </summary>
        private Rect _absoluteCropRect = Rect.Empty;

        private ScannedItem _item;
        private int _cropItemIndex;
        /// <summary>
        /// Oriented pixel size of the source file, used as the ratio between canvas and image
        /// coordinates.
        /// </summary>
        private Size _originalSize;

        /// <summary>
        /// Current selection in canvas units, including live previews during a drag.
        /// </summary>
        public static readonly DependencyProperty SelectionRectProperty = DependencyProperty.Register(
            "SelectionRect", typeof(Rect), typeof(CropPage), new PropertyMetadata(Rect.Empty));

        public static readonly DependencyProperty ImageRectProperty = DependencyProperty.Register(
            "ImageRect", typeof(Rect), typeof(CropPage), new PropertyMetadata(Rect.Empty));

        public Rect SelectionRect
        {
            get { return (Rect)GetValue(SelectionRectProperty); }
            set { SetValue(SelectionRectProperty, value); }
        }

        public Rect ImageRect
        {
            get { return (Rect)GetValue(ImageRectProperty); }
            set { SetValue(ImageRectProperty, value); }
        }

        /// <summary>
        /// Static because CreateTrackerCircle, which runs from the instance field initializers,
        /// uses them.
        /// </summary>
        private static readonly Brush WhiteBrush = new SolidColorBrush(Colors.White);
        private static readonly Brush BlackBrush = new SolidColorBrush(Colors.Black);

        public CropPage()
        {
            this.InitializeComponent();
            // The handles must be children of TrackerCanvas for Canvas.SetLeft and SetTop to place
            // them.
            foreach (var c in new[] { _topLeft, _topRight, _bottomLeft, _bottomRight })
            {
                TrackerCanvas.Children.Add(c);
            }
            // A transparent rather than null background makes the canvas hit-testable, so drags on
            // the selection body start a manipulation.
            TrackerCanvas.Background = new SolidColorBrush(Colors.Transparent);
            TrackerCanvas.ManipulationMode = ManipulationModes.TranslateY | ManipulationModes.TranslateX;
            // Lets bindings inside the canvas resolve against SelectionRect and ImageRect.
            TrackerCanvas.DataContext = this;
        }

        private void LoadCropImage()
        {
            CropImage.Source = null;
            if (!string.IsNullOrEmpty(_item.Path))
            {
                // IgnoreImageCache makes each resize read the file again instead of reusing a
                // cached bitmap. Decoding at the window's physical height avoids holding the
                // full-resolution image in memory.
                var image = new BitmapImage(new Uri(_item.Path));
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.DecodePixelHeight = (int)GetScaledDisplayHeight();
                CropImage.Source = image;
            }
        }

        /// <summary>
        /// Populates the page with content passed during navigation. Any saved state is also
        /// provided when recreating a page from a prior session.
        /// </summary>
        /// <param name="navigationParameter">The parameter value passed to
        /// <see cref="Frame.Navigate(Type, Object)"/> when this page was initially requested.
        /// </param>
        /// <param name="pageState">A dictionary of state preserved by this page during an earlier
        /// session.  This will be null the first time a page is visited.</param>
        protected override void LoadState(Object navigationParameter, Dictionary<String, Object> pageState)
        {
            // The navigation parameter is the item index; an index found in saved state replaces
            // it.
            _cropItemIndex = (int)navigationParameter;
            if (pageState != null)
            {
                // The crop is restored only if all four keys are present; a partial set is
                // ignored.
                if (pageState.ContainsKey("CropX") && pageState.ContainsKey("CropY") &&
                    pageState.ContainsKey("CropWidth") && pageState.ContainsKey("CropHeight"))
                {
                    double x = (double)pageState["CropX"];
                    double y = (double)pageState["CropY"];
                    double width = (double)pageState["CropWidth"];
                    double height = (double)pageState["CropHeight"];
                    _absoluteCropRect = new Rect(x, y, width, height);
                }
                if (pageState.ContainsKey("CropItemIndex"))
                {
                    _cropItemIndex = (int)pageState["CropItemIndex"];
                }
            }
            // ElementAt throws if the index is outside ScannedItems.
            _item = App.AppState.ScannedItems.ElementAt(_cropItemIndex);
        }

        protected override void SaveState(Dictionary<String, Object> pageState)
        {
            if (!_tracker.IsEmpty)
            {
                // The crop is stored in original pixels so it survives a different window size.
                // For example, a 600-wide canvas over a 3000-pixel image gives xScale 5, so a left
                // edge at 100 is saved as 500.
                double xScale = _originalSize.Width / TrackerCanvas.ActualWidth;
                double yScale = _originalSize.Height / TrackerCanvas.ActualHeight;
                pageState["CropX"] = _tracker.Left * xScale;
                pageState["CropY"] = _tracker.Top * yScale;
                pageState["CropWidth"] = _tracker.Width * xScale;
                pageState["CropHeight"] = _tracker.Height * yScale;
                pageState["CropItemIndex"] = _cropItemIndex;
            }
        }

        private enum TrackMode
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            Center,
            None
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // _item is assigned in LoadState and must be set before its path is read here.
            var photo = await StorageFile.GetFileFromPathAsync(_item.Path);
            using (IRandomAccessStream fileStream = await photo.OpenReadAsync())
            {
                var decoder = await BitmapDecoder.CreateAsync(fileStream);
                // Oriented sizes include the file's rotation, so their width and height match the
                // displayed bitmap.
                _originalSize = new Size(decoder.OrientedPixelWidth, decoder.OrientedPixelHeight);
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            LoadCropImage();
        }

        private void CropImage_ImageOpened(object sender, RoutedEventArgs e)
        {
            // Converts a restored crop to the displayed size. With a 3000×2000 original shown at
            // 600×400, the scale is 0.2, so CropX 500 becomes 100. Clearing the field afterwards
            // means the crop is applied only once.
            if (!_absoluteCropRect.IsEmpty)
            {
                TrackerCanvas.Width = CropImage.ActualWidth;
                TrackerCanvas.Height = CropImage.ActualHeight;
                double xscale = CropImage.ActualWidth / _originalSize.Width;
                double yscale = CropImage.ActualHeight / _originalSize.Height;
                _tracker.X = _absoluteCropRect.X * xscale;
                _tracker.Y = _absoluteCropRect.Y * yscale;
                _tracker.Width = _absoluteCropRect.Width * xscale;
                _tracker.Height = _absoluteCropRect.Height * yscale;
                _absoluteCropRect = Rect.Empty;
            }
            // With no selection yet, the default covers the middle two-thirds: on a 600-wide image
            // that is X 100 and width 400.
            if (_tracker.IsEmpty)
            {
                TrackerCanvas.Width = CropImage.ActualWidth;
                TrackerCanvas.Height = CropImage.ActualHeight;
                _tracker.X = CropImage.ActualWidth / 6;
                _tracker.Y = CropImage.ActualHeight / 6;
                _tracker.Width = CropImage.ActualWidth * 2 / 3;
                _tracker.Height = CropImage.ActualHeight * 2 / 3;

            }
            else
            {
                // TrackerCanvas.Width still holds the previous layout size, so this ratio rescales
                // the selection to the new one. Going from 600 to 900 gives a scale of 1.5. Right
                // after a restore the canvas was just resized, so the scale is 1.
                double xScale = CropImage.ActualWidth / TrackerCanvas.Width;
                double yScale = CropImage.ActualHeight / TrackerCanvas.Height;
                TrackerCanvas.Width = CropImage.ActualWidth;
                TrackerCanvas.Height = CropImage.ActualHeight;

                _tracker.X = xScale * _tracker.X;
                _tracker.Y = yScale * _tracker.Y;
                _tracker.Width = xScale * _tracker.Width;
                _tracker.Height = yScale * _tracker.Height; 
            }
            UpdateCornerCoordinates(_tracker.X, _tracker.Y, _tracker.Right, _tracker.Bottom);
        }

        private static Ellipse CreateTrackerCircle()
        {
            // The integer division gives an offset of -15 on each axis.
            return new Ellipse
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Stroke = BlackBrush,
                Fill = WhiteBrush,
                ManipulationMode = ManipulationModes.TranslateX | ManipulationModes.TranslateY,
                Visibility = Visibility.Visible,
                Height = CornerDiameter,
                Width = CornerDiameter,
                RenderTransform = new TranslateTransform { X = -CornerDiameter / 2, Y = -CornerDiameter / 2 }
            };
        }

        private static void SetCornerLocation(Ellipse corner, double x, double y)
        {
            Canvas.SetTop(corner, y);
            Canvas.SetLeft(corner, x);
        }

        private void UpdateCornerCoordinates(double left, double top, double right, double bottom)
        {
            SetCornerLocation(_topLeft, left, top);
            SetCornerLocation(_topRight, right, top);
            SetCornerLocation(_bottomLeft, left, bottom);
            SetCornerLocation(_bottomRight, right, bottom);

            SelectionRect = new Rect(left, top, right - left, bottom - top);
            // ImageRect always covers the whole displayed image and is refreshed with every
            // selection change.
            ImageRect = new Rect(0, 0, CropImage.ActualWidth, CropImage.ActualHeight);
        }

        protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs e)
        {
            var ellipse = e.OriginalSource as Ellipse;
            // A touch that misses all four handles starts a move only if it lands inside the
            // committed selection; anywhere else it does nothing.
            if (ellipse == null && _tracker.Contains(e.Position))
            {
                _trackingMode = TrackMode.Center;
            }
            else if (ellipse == _topLeft)
            {
                _trackingMode = TrackMode.TopLeft;
            }
            else if (ellipse == _topRight)
            {
                _trackingMode = TrackMode.TopRight;
            }
            else if (ellipse == _bottomLeft)
            {
                _trackingMode = TrackMode.BottomLeft;
            }
            else if (ellipse == _bottomRight)
            {
                _trackingMode = TrackMode.BottomRight;
            }
            else
            {
                _trackingMode = TrackMode.None;
            }
            // Each drag accumulates from zero against the edges _tracker had when the drag began.
            _trackPoint = new Point(0, 0);
            base.OnManipulationStarted(e);
        }

        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            // Only the preview changes here; _tracker stays fixed, so the clamps in UpdateTracker
            // always start from the edges it had when the drag began.
            if (_trackingMode != TrackMode.None)
            {
                var translation = e.Delta.Translation;
                _trackPoint.X += translation.X;
                _trackPoint.Y += translation.Y;
                UpdateTracker();
            }
            base.OnManipulationDelta(e);
        }

        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            if (_trackingMode != TrackMode.None)
            {
                // The final pass writes the clamped rectangle into _tracker.
                UpdateTracker(true);
                _trackingMode = TrackMode.None;
            }
            base.OnManipulationCompleted(e);
        }

        private void UpdateTracker(bool completed = false)
        {
            double left = _tracker.Left;
            double top = _tracker.Top;
            double right = _tracker.Right;
            double bottom = _tracker.Bottom;
            switch (_trackingMode)
            {
                case TrackMode.TopLeft:
                    // Each edge is clamped to the canvas and kept at least MinTracker from its
                    // opposite edge. With left 100, right 300 and a drag of +250, left becomes
                    // min(285, 350) = 285.
                    left = Math.Max(0, Math.Min(right - MinTracker, left + _trackPoint.X));
                    top = Math.Max(0, Math.Min(bottom - MinTracker, top + _trackPoint.Y));
                    break;
                case TrackMode.TopRight:
                    right = Math.Min(TrackerCanvas.ActualWidth, Math.Max(left + MinTracker, right + _trackPoint.X));
                    top = Math.Max(0, Math.Min(bottom - MinTracker, top + _trackPoint.Y));
                    break;
                case TrackMode.BottomLeft:
                    left = Math.Max(0, Math.Min(right - MinTracker, left + _trackPoint.X));
                    bottom = Math.Min(TrackerCanvas.ActualHeight, Math.Max(top + MinTracker, bottom + _trackPoint.Y));
                    break;
                case TrackMode.BottomRight:
                    right = Math.Min(TrackerCanvas.ActualWidth, Math.Max(left + MinTracker, right + _trackPoint.X));
                    bottom = Math.Min(TrackerCanvas.ActualHeight, Math.Max(top + MinTracker, bottom + _trackPoint.Y));
                    break;
                case TrackMode.Center:
                    // The whole rectangle moves, with the shift limited so that no edge leaves the
                    // canvas. With left 50, a drag of -80 becomes max(-50, -80) = -50, so left
                    // ends at 0.
                    double xTranslation = _trackPoint.X < 0
                        ? Math.Max(-left, _trackPoint.X)
                        : Math.Min(TrackerCanvas.ActualWidth - right, _trackPoint.X);
                    left += xTranslation;
                    right += xTranslation;
                    double yTranslation = _trackPoint.Y < 0
                        ? Math.Max(-top, _trackPoint.Y)
                        : Math.Min(TrackerCanvas.ActualHeight - bottom, _trackPoint.Y);
                    top += yTranslation;
                    bottom += yTranslation;
                    break;
                case TrackMode.None:
                    break;
            }

            if (completed)
            {
                // Building the Rect from two corner points turns the left, top, right and bottom
                // edges back into a position and size.
                _tracker = new Rect(new Point(left, top), new Point(right, bottom));
            }

            UpdateCornerCoordinates(left, top, right, bottom);
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Frame.GoBack();
        }

        async void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Scales the committed selection from canvas units back to original pixels, the
            // inverse of the scale in CropImage_ImageOpened. Going back waits until Crop has
            // finished.
            double xScale = _originalSize.Width / TrackerCanvas.ActualWidth;
            double yScale = _originalSize.Height / TrackerCanvas.ActualHeight;
            await _item.Crop(new Point(_tracker.Left * xScale, _tracker.Top * yScale),
                            new Size(_tracker.Width * xScale, _tracker.Height * yScale));
            Frame.GoBack();
        }

        /// <summary>
        /// Get the application height scaled with display resolution
        /// </summary>
        /// <returns>Returns scaled height</returns>
        private double GetScaledDisplayHeight()
        {            
            // The window bounds are in view pixels; multiplying by the display scale gives
            // physical pixels, and any scale other than 140% or 180% leaves the height unchanged.
            double scaledHeight = CoreWindow.GetForCurrentThread().Bounds.Height;
            switch (DisplayProperties.ResolutionScale)
            {
                case ResolutionScale.Scale140Percent:
                    scaledHeight = scaledHeight * 1.4;
                    break;
                case ResolutionScale.Scale180Percent:
                    scaledHeight = scaledHeight * 1.8;
                    break;
                default:
                    break;
            }
            return scaledHeight;
        }
    }
}
