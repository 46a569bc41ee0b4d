using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenreMex.Utils.Converters
{
    /// <summary>
    /// Binds the opposite of a bool, both ways.
    /// </summary>
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
