/*
 * Turns a star count into an English caption for XAML bindings. It also keeps the current star
 * selection in static properties that every page can share.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelroTor
{
    internal class RatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unboxing cast, so the value must be a boxed int. Any count outside 1 to 5 gives
            // an empty string.
            var stars = (int)value;
            if (stars == 1)
            {
                return "Disappointed!";
            }
            else if (stars == 2)
            {
                return "Not a fan!";
            }
            else if (stars == 3)
            {
                return "It's Ok!";
            }
            else if (stars == 4)
            {
                return "Like it!";
            }
            else if (stars == 5)
            {
                return "Love it!";
            }
            return string.Empty;
        }

      /// <summary>
      /// Returns null, so the converter works in one direction only.
      /// </summary>
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        return null;
      }
  }

  /// <summary>
  /// These static properties are shared across the whole app and keep their values until something
  /// overwrites them.
  /// </summary>
  public static class SelectedStar
  {
    public static int Selectedstar { get; set;}
    public static ItemUserRating UserRating { get; set; }
    public static bool saved { get; set; }
  }
}
