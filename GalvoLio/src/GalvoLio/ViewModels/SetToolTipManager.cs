/*
 * An attached string property, Value, wraps each new string in a ToolTip and sets it on the
 * element through ToolTipService.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// Adds tooltip functionality to XAML elements.
    /// </summary>
    public class SetToolTipManager : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached("Value", typeof(string), typeof(SetToolTipManager), new PropertyMetadata(null, (s, e) =>
            {
                var value = (string)e.NewValue;
                // Each change builds a new ToolTip rather than updating the old one; a null value
                // still sets a tooltip, with null content.
                ToolTipService.SetToolTip(s, new ToolTip
                {
                    Content = value
                });
            }));
        public static string GetValue(DependencyObject obj)
        {
            return (string)obj.GetValue(ValueProperty);
        }
        public static void SetValue(DependencyObject obj, string value)
        {
            obj.SetValue(ValueProperty, value);
        }
    }   
}
