/*
 * Value converters for one-way XAML bindings, each turning a bound value into a font weight, a
 * Boolean or a Visibility. ValueConverterGroup chains other converters in list order, passing each
 * one's output to the next. A chain can therefore combine the single-step converters, such as
 * count to Boolean to font weight. Apart from the group and the negation converter, ConvertBack
 * returns the input unchanged.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using GalvoLio.DataModel;
using System.Linq;

namespace GalvoLio.Common
{

    public sealed class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {

            // Aggregate seeds with the bound value and hands each converter the previous result;
            // an empty group returns the value as is. Example: [CollectionCountToBooleanConverter,
            // BooleanToFontWeightConverter] turns 3 into true, then into SemiBold.
            return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, language));
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            //NOT USED - ONE WAY BINDING ONLY!
            return new NotImplementedException();
        }
    }

    public sealed class BooleanToFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null or any non-bool value falls through to SemiLight, the same as false.
            return (value is bool && (bool)value) ? FontWeights.SemiBold : FontWeights.SemiLight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value;
        }
    }

    public sealed class CollectionCountToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed int passes the type test, so null, a long or a collection object yields
            // false; zero and negative counts also yield false.
            return (value is int) && ((int)value > 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value;
        }
    }

    public sealed class DeviceIsCameraVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Together with DeviceIsScannerVisibilityConverter this splits devices by the Camera
            // flag; anything that is not a DiscoveredDevice collapses in both.
            return (value is DiscoveredDevice && ((DiscoveredDevice)value).DeviceTypes.Contains(DiscoveredDevice.DeviceType.Camera)) ? global::Windows.UI.Xaml.Visibility.Visible : global::Windows.UI.Xaml.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value;
        }
    }

    public sealed class DeviceIsScannerVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Any device whose DeviceTypes lacks Camera counts as a scanner here, whatever other
            // types it lists.
            return (value is DiscoveredDevice && !((DiscoveredDevice)value).DeviceTypes.Contains(DiscoveredDevice.DeviceType.Camera)) ? global::Windows.UI.Xaml.Visibility.Visible : global::Windows.UI.Xaml.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value;
        }
    }

    public sealed class VisibilityNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Every value other than Visible, including null and non-Visibility objects, maps to
            // Visible.
            return (value is global::Windows.UI.Xaml.Visibility && (global::Windows.UI.Xaml.Visibility)value == global::Windows.UI.Xaml.Visibility.Visible) ? global::Windows.UI.Xaml.Visibility.Collapsed : global::Windows.UI.Xaml.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Uses the same mapping as Convert, since swapping Visible and Collapsed undoes
            // itself.
            return (value is global::Windows.UI.Xaml.Visibility && (global::Windows.UI.Xaml.Visibility)value == global::Windows.UI.Xaml.Visibility.Visible) ? global::Windows.UI.Xaml.Visibility.Collapsed : global::Windows.UI.Xaml.Visibility.Visible;
        }
    }

}
