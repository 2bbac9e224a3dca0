/*
 * Turns a bool binding into a Grid size: true gives an absolute GridLength of the int
 * ConverterParameter, false gives zero, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Galnetro.Converters
{
    public class BoolToGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b && parameter is int width)
                return b ? new GridLength(width) : new GridLength(0);

            // Any other input types return a plain int 0, not a GridLength.
            return 0;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
