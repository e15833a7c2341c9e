/*
 * Inverts a bool in both binding directions, so a view can bind to the opposite of a flag.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelroTor
{
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
