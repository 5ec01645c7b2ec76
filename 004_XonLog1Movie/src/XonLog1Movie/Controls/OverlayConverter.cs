/*
 * WPF value converters for the overlay editor. Three converters scale a double by the binding's
 * ConverterParameter: one directly, one clamped at zero, and one through the sine of an angle
 * given in degrees. The fourth maps a bool to a list SelectionMode. Each parameter is parsed with
 * the invariant culture, so a XAML value such as "0.5" parses the same way in every UI culture.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Data;

using OxyPlot.Axes;

namespace Lanvalor.SS2_Win.Controls
{
  /// <summary>
  /// WPF実装のオーバーレイを編集する独自コントロールの変換クラスを実装します。
  /// </summary>
  [ValueConversion(typeof(double), typeof(double))]
  public class MultiplierValueConverter : IValueConverter
  {
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double val = (double)value;
      double mul = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
      // Example: a value of 10 with the parameter "0.5" gives 5; ConvertBack divides 5 by 0.5 to
      // get 10 again.
      return val * mul;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double val = (double)value;
      double mul = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
      return val / mul;
    }
  }

  /// <summary>
  /// WPF実装のオーバーレイを編集する独自コントロールの変換クラスを実装します。
  /// </summary>
  [ValueConversion(typeof(double), typeof(double))]
  public class MultiplierPositiveValueConverter : IValueConverter
  {
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double val = (double)value;
      double mul = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
      // Negative products become 0, so -3 with the parameter 2 gives 0. ConvertBack cannot recover
      // the original -3 and returns 0.
      return Math.Max(val * mul, 0.0);
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double val = (double)value;
      double mul = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
      return val / mul;
    }
  }

  /// <summary>
  /// WPF実装のオーバーレイを編集する独自コントロールの変換クラスを実装します。
  /// </summary>
  [ValueConversion(typeof(double), typeof(double))]
  public class SinMultiplierValueConverter : IValueConverter
  {
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Degrees are converted to radians first: 30 degrees gives a sine of 0.5, and with the
      // parameter 100 the result is 50.
      double angle = Math.Sin((Math.PI * (double)value) / 180);
      double mul = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
      return angle * mul;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double mul = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
      // Asin yields radians in the range -π/2 to π/2, so results lie between -90 and 90 degrees.
      // 50/100 returns 30, and 150 degrees does not round-trip. Any ratio outside -1 to 1 gives
      // NaN.
      double angle = Math.Asin((double)value / mul);
      return angle * 180 / Math.PI;
    }
  }

  /// <summary>
  /// 変換にはMultiSelectorの SelectionMode.Single=false, SelectionMode.Multiple=true を想定しています。
  /// </summary>
  [ValueConversion(typeof(bool), typeof(System.Windows.Controls.SelectionMode))]
  public class BooleanToSelectionModeConverter : IValueConverter
  {
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var arg = value as bool?;
      // A null or non-bool value counts as false and gives Single.
      return (arg == true ? true : false) ? System.Windows.Controls.SelectionMode.Multiple : System.Windows.Controls.SelectionMode.Single;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var arg = value as System.Windows.Controls.SelectionMode?;
      // Any mode other than Multiple, including Extended or a non-SelectionMode value, converts
      // back to false.
      return arg == System.Windows.Controls.SelectionMode.Multiple ? true : false;
    }
  }
}
