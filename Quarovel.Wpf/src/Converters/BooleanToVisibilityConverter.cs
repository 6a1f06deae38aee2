/*
 * Maps a bool to one of two configurable Visibility values for a binding, and maps a Visibility
 * back by comparing it with TrueValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quarovel.Wpf.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooleanToVisibilityConverter : IValueConverter
    {
        private Visibility _trueValue = Visibility.Visible;
        public Visibility TrueValue
        {
            get
            {
                return _trueValue;
            }
            set { _trueValue = value; }
        }

        private Visibility _falseValue = Visibility.Collapsed;
        public Visibility FalseValue
        {
            get { return _falseValue; }
            set { _falseValue = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type makes the unboxing cast
            // throw.
            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an exact match with TrueValue gives true, so with the defaults both Hidden and
            // Collapsed convert back to false.
            return (Visibility)value == TrueValue;
        }
    }
}
