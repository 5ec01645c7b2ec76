/*
 * WPF converters for plot overlays. One maps TimeSpan values to and from OxyPlot's TimeSpanAxis
 * double scale. One builds an open polyline geometry from a sequence of points. Two blend a line
 * color between blue and red application resources for a 0-to-1 value, one using the begin
 * gradient colors and one using the end gradient colors. Only the TimeSpan converter supports
 * ConvertBack; the others throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using OxyPlot.Axes;

namespace Lanvalor.SS2_Win.Controls
{
  /// <summary>
  /// TimeSpanAxis用値コンバータを実装します。
  /// </summary>
  [ValueConversion(typeof(TimeSpan), typeof(double))]
  public class TimeSpanAxisValueConverter : IValueConverter
  {
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Delegates to OxyPlot so bound values use the same scale the axis uses.
      return TimeSpanAxis.ToDouble((TimeSpan)value);
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return TimeSpanAxis.ToTimeSpan((double)value);
    }
  }

  /// <summary>
  /// 折れ線を表現する折線パスコンバータを実装します。
  /// </summary>
  [ValueConversion(typeof(IEnumerable<Point>), typeof(Geometry))]
  public class PointsToOpenPathConverter : IValueConverter
  {
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var points = value as IEnumerable<Point>;
      // A non-point value or an empty sequence gives no geometry, so nothing is drawn.
      if(points == null || points.Any() == false) {
        return null;
      }

      // The sequence is enumerated by Any, First and Skip, so its contents must stay the same
      // across those passes.
      var start = points.First();

      // The first point starts the figure and each later point becomes a stroked segment. A single
      // point gives a figure with no segments.
      var segments = new List<LineSegment>(points.Skip(1).Select((p) => { return new LineSegment(p, true); }));

      // The false closed flag keeps the figure open, so the last point is not joined back to the
      // first.
      return new PathGeometry() {
        Figures = {
          new PathFigure(start, segments, false)
        }
      };
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
    
  /// <summary>
  /// 青から赤へ補完する方向（イメージ：始端）の線の色を実装します。
  /// </summary>
  [ValueConversion(typeof(double), typeof(Color))]
  public class BlueRedBeginColorConverter : IValueConverter
  {
    /// <summary>
    /// The resource is looked up on first use, not when the type loads. It needs
    /// Application.Current to hold a Color under that key, and the value is cached for the life of
    /// the process.
    /// </summary>
    private static readonly Lazy<Color> _blueColor = new Lazy<Color>(() => { return (Color)Application.Current.FindResource("BlueGradationBegin"); });

    private static readonly Lazy<Color> _redColor = new Lazy<Color>(() => { return (Color)Application.Current.FindResource("RedGradationBegin"); });

    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double interp = (double)value;
      // Values at or below 0 are clamped to blue, and values at or above 1 to red.
      if(interp <= 0.0) {
        return _blueColor.Value;
      }
      if(interp >= 1.0) {
        return _redColor.Value;
      }
      // Each channel is blended linearly and the fraction is cut off. Example: a blue B of 255, a
      // red B of 0 and a value of 0.25 give 255 - 63.75 = 191.25, stored as 191.
      return Color.FromArgb((byte)(_blueColor.Value.A + ((_redColor.Value.A - _blueColor.Value.A) * interp))
                          , (byte)(_blueColor.Value.R + ((_redColor.Value.R - _blueColor.Value.R) * interp))
                          , (byte)(_blueColor.Value.G + ((_redColor.Value.G - _blueColor.Value.G) * interp))
                          , (byte)(_blueColor.Value.B + ((_redColor.Value.B - _blueColor.Value.B) * interp)));
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// 青から赤へ補完する方向（イメージ：終端）の線の色を実装します。
  /// </summary>
  [ValueConversion(typeof(double), typeof(Color))]
  public class BlueRedEndColorConverter : IValueConverter
  {
    /// <summary>
    /// Same lazy lookup as the begin converter, but with the End gradient keys.
    /// </summary>
    private static readonly Lazy<Color> _blueColor = new Lazy<Color>(() => { return (Color)Application.Current.FindResource("BlueGradationEnd"); });

    private static readonly Lazy<Color> _redColor = new Lazy<Color>(() => { return (Color)Application.Current.FindResource("RedGradationEnd"); });

    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double interp = (double)value;
      if(interp <= 0.0) {
        return _blueColor.Value;
      }
      if(interp >= 1.0) {
        return _redColor.Value;
      }
      // Same per-channel linear blend, with the fraction cut off, as the begin converter.
      return Color.FromArgb((byte)(_blueColor.Value.A + ((_redColor.Value.A - _blueColor.Value.A) * interp))
                          , (byte)(_blueColor.Value.R + ((_redColor.Value.R - _blueColor.Value.R) * interp))
                          , (byte)(_blueColor.Value.G + ((_redColor.Value.G - _blueColor.Value.G) * interp))
                          , (byte)(_blueColor.Value.B + ((_redColor.Value.B - _blueColor.Value.B) * interp)));
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
