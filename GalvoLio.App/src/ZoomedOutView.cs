/*
 * Grid view that sets each item container's height to a third of the view's height minus 10, so a
 * height of 600 gives items of 190.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    public class ZoomedOutView : GridView
    {
        public static double LastVal { get; set; }
        protected override void PrepareContainerForItemOverride(DependencyObject element,
           object item)
        {
            GridViewItem gvItem = element as GridViewItem;
            // A height of 1 or less means the view has no usable size yet, so the last real height
            // is used instead; this is kept in a static value that all instances share.
            if (ActualHeight > 1)
            {
               LastVal = ActualHeight;
               if(gvItem != null)  gvItem.SetValue(GridViewItem.HeightProperty, ActualHeight/3 - 10);
            }
            else
            {
                if (LastVal != 0)
                {
                   if(gvItem != null)  gvItem.SetValue(GridViewItem.HeightProperty, LastVal/3- 10);
                }
            }
            base.PrepareContainerForItemOverride(gvItem, item);
        }
    }
}
