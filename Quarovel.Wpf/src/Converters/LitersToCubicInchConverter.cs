/*
 * Converts engine displacement between liters and cubic inches by multiplying or dividing by one
 * constant, and rejects any value that is not a boxed double.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quarovel.Wpf.Converters
{
    /// <summary>
    /// Converts displacement in liters to cubic inch displacement.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class LitersToCubicInchConverter : IValueConverter
    {
        //1 liter = 61.02374 cubic inches; conversion factor is 61.02374
        private const double CubicInchesInLiter = 61.02374;


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double displacementInLiter;
            if (value is double d)
            {
                displacementInLiter = d;
            }
            else
            {
                // Non-double input, including a boxed int or null, ends here with a
                // QuarovelException that names the value parameter.
                throw new QuarovelException("Value must be of type double.", nameof(value));
            }
            // Example: 2.0 liters gives 2.0 × 61.02374 = 122.04748 cubic inches.
            return displacementInLiter * CubicInchesInLiter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double cubicInch;
            if (value is double d)
            {
                cubicInch = d;
            }
            else
            {
                throw new QuarovelException("Value must be of type double.", nameof(value));
            }

            // This is the inverse of Convert: 122.04748 cubic inches divides back to 2.0 liters.
            return cubicInch / CubicInchesInLiter;
        }
    }
}
