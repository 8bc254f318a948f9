using System;
using System.Globalization;

namespace Sympholight.Workflow.ViewModel
{
  /// <summary>
  /// Shows a time of day using the current culture's time separator and parses it back.
  /// </summary>
  public class DateTimeToStringConverter : System.Windows.Data.IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      DateTime t = (DateTime)value;

      DateTimeFormatInfo ti = CultureInfo.CurrentCulture.DateTimeFormat;
      // The "HH" pattern is a 24-hour clock. For example, 14:05:30 shows as
      // 14:05:30.
      var formatWithSeconds = @"HH" + ti.TimeSeparator + @"mm" + ti.TimeSeparator + @"ss";
      var formatWithoutSeconds = @"HH" + ti.TimeSeparator + @"mm";

      // Seconds are shown only when they are non-zero. For example, 14:05:00 shows as 14:05.
      if (t.Second != 0)
      {
        return t.ToString(formatWithSeconds);
      }

      return t.ToString(formatWithoutSeconds);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      DateTimeFormatInfo ti = CultureInfo.CurrentCulture.DateTimeFormat;
      // Each pattern uses the current culture's separator but is parsed with the invariant
      // culture. In the "tt" forms the separator also comes before the AM/PM marker, as in
      // 02:05:PM.
      string[] formats =
      {
        @"hh" + ti.TimeSeparator + @"mm",
        @"HH" + ti.TimeSeparator + @"mm",
        @"HH" + ti.TimeSeparator + @"m",
        @"hh" + ti.TimeSeparator + @"m",
        @"hh" + ti.TimeSeparator + @"mm" + ti.TimeSeparator + @"ss",
        @"hh" + ti.TimeSeparator + @"m" + ti.TimeSeparator + @"ss",
        @"hh" + ti.TimeSeparator + @"m" + ti.TimeSeparator + @"tt",
        @"hh" + ti.TimeSeparator + @"mm" + ti.TimeSeparator + @"tt",
        @"HH" + ti.TimeSeparator + @"mm" + ti.TimeSeparator + @"ss",
        @"HH" + ti.TimeSeparator + @"m" + ti.TimeSeparator + @"ss",
        @"HH" + ti.TimeSeparator + @"m" + ti.TimeSeparator + @"tt",
        @"HH" + ti.TimeSeparator + @"mm" + ti.TimeSeparator + @"tt"
      };
      DateTime date;

      // If parsing fails, no value is passed back to the source. A
      // successful parse takes today's date, because only a time is given.
      if (!DateTime.TryParseExact((string)value, formats, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
      {
        return System.Windows.DependencyProperty.UnsetValue;
      }

      return date;
    }

    #endregion IValueConverter Members
  }
}
