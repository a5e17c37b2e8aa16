/*
 * Converts a nullable bool to true when it equals the bool parsed from the converter parameter,
 * and converts back by the same equality test.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    [ValueConversion(typeof(bool?), typeof(bool))]
    public class SuccessConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool intParameter = Boolean.Parse(parameter.ToString());
            if (value == null)
                return false;


            // Equality as negated XOR: value false with parameter "False" gives !(false ^ false),
            // which is true.
            return !((bool)value ^ intParameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool intParameter = Boolean.Parse(parameter.ToString());

            return !((bool)value ^ intParameter);
        }

        #endregion
    }
}
