/*
 * Two small XAML control types: a GridView subclass carrying a static LastVal value, and a Grid
 * that implements ISemanticZoomInformation with empty methods, so a plain grid can sit in a
 * SemanticZoom without reacting to view changes.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;

namespace GalvoLio
{
    public class NormalView:GridView
    {
        /// <summary>
        /// Static, so a single value is shared by every NormalView instance and survives across
        /// them.
        /// </summary>
        public static double LastVal { get; set; }
    }
    public class SemanticGrid : Grid, ISemanticZoomInformation
    {
        public void CompleteViewChange()
        {
        }

        public void CompleteViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination)
        {
        }

        public void CompleteViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination)
        {
        }

        public void InitializeViewChange()
        {
        }

        /// <summary>
        /// These auto-properties only store what the owning SemanticZoom assigns; nothing here
        /// reads them.
        /// </summary>
        public bool IsActiveView { get; set; }

        public bool IsZoomedInView { get; set; }

        public void MakeVisible(SemanticZoomLocation item)
        {
        }

        public SemanticZoom SemanticZoomOwner { get; set; }

        public void StartViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination)
        {
        }

        public void StartViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination)
        {
        }
    }
}
