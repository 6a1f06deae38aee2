/*
 * Converts Celsius to Fahrenheit for a binding and back; only boxed doubles are accepted either
 * way, so an int or a string throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Quarovel.Wpf.Converters
{
    public class CelsiusToFahrenheitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double d)
            {
                // F = 9/5 × C + 32; for example, 100 gives 212 and -40 gives -40.
                return (9.0 / 5.0) * d + 32;
            }
            else
            {
                throw new ArgumentException("Value must be a double.");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double fahrenheit)
            {
                // This is the inverse of Convert: 212 gives (212 - 32) / 1.8 = 100.
                return (fahrenheit - 32) / (9.0 / 5.0);
            }
            else
            {
                throw new ArgumentException("Value must be a double.");
            }
        }
    }
}
