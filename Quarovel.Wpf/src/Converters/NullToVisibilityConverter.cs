/*
 * Turns the presence of a value into a Visibility: non-null gives NotNullValue and null gives
 * NullValue, and both can be set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quarovel.Wpf.Converters
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class NullToVisibilityConverter : IValueConverter
    {
        private Visibility _notNullValue = Visibility.Visible;
        public Visibility NotNullValue
        {
            get
            {
                return _notNullValue;
            }
            set { _notNullValue = value; }
        }

        private Visibility _nullValue = Visibility.Collapsed;
        public Visibility NullValue
        {
            get { return _nullValue; }
            set { _nullValue = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a null reference counts as null; an empty string, zero or false still yields
            // NotNullValue.
            return value != null ? NotNullValue : NullValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that pushes the target value back to the source throws here when it does
            // so.
            throw new NotSupportedException("Converter is available for One-Way binding only.");
        }
    }
}
