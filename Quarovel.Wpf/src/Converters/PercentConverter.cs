using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace Quarovel.Wpf.Converters
{
    /// <summary>
    /// Converts a string representing a value or a percentage into a double.
    /// A trailing "%" divides the value by 100, so " 100%" and "1.00"
    /// both result in a double value of "1".
    /// </summary>
    public class PercentConverter : TypeConverter
    {
        #region TypeConverter Overrides

        /// <summary>
        /// Determines whether this instance can convert from the specified source type.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sourceType">Type of the source.</param>
        /// <returns>
        ///   <c>true</c> if this instance can convert from the specified source type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(double);
        }

        /// <summary>
        /// Determines whether this instance can convert to the specified destination type.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="destinationType">Type of the destination.</param>
        /// <returns>
        ///   <c>true</c> if this instance can convert to the specified destination type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Converts from.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value is rejected with the base class's standard conversion exception.
            if (value == null)
                throw GetConvertFromException(value);

            if (value is string strValue)
            {
                return ParsePercent(strValue, culture);
            }

            // Non-string values are converted with no percent handling, so 0.5 stays 0.5.
            return System.Convert.ToDouble(value, culture);
        }
        #endregion


        #region Private Methods

        #region ParsePercent

        /// <summary>
        /// Converts a string into a double.
        /// </summary>
        /// <param name="value">Value to be converted.</param>
        /// <param name="culture"></param>
        /// <returns>A double equivalent to the supplied string.</returns>
        internal static double ParsePercent(string value, IFormatProvider culture)
        {
            //Preconditions
            var resultDivisor = 1.0;
            var baseValue = value;
            // Only the space character is trimmed; tabs or other whitespace stay and reach
            // double.Parse.
            while (baseValue.StartsWith(" ")) { baseValue = baseValue.Substring(1); }
            while (baseValue.EndsWith(" ")) { baseValue = baseValue.Substring(0, baseValue.Length - 1); }
            // Only one trailing percent sign is removed, and only after trimming, so "50 %" also
            // works: it becomes "50 " and parses as 50, giving 0.5.
            if (baseValue.EndsWith("%", StringComparison.Ordinal))
            {
                baseValue = baseValue.Substring(0, baseValue.Length - 1);
                // For example "25%" gives 25 / 100 = 0.25, while "25" gives 25.
                resultDivisor = 100.0;
            }
            //end precondition

            //try to convert
            double dblVal;
            try
            {
                dblVal = double.Parse(baseValue, culture);
            }
            catch (FormatException)
            {
                // Only FormatException is rewrapped; an overflowing number or other parse failure
                // escapes unchanged.
                throw new FormatException("Argument is not a valid percentage string.");
            }
            return dblVal / resultDivisor;
        }
        #endregion //ParsePercent

        #region FormatPercent

        /// <summary>
        /// Converts a double to a string using the given culture.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        internal static string FormatPercent(double value, CultureInfo culture)
        {
            // Writes the plain double with no percent sign or scaling, so 0.25 becomes "0.25", not
            // "25%".
            return value.ToString(culture);
        }
        #endregion //FormatPercent

        #endregion
    }
}
