// Stand-in for OxyPlot.Wpf (the package is not served here). The XAML elements keep an OxyPlot.Core
// PlotModel with its axes, series and annotations up to date and give its controller; a renderer is not
// rebuilt, so the plot itself is not drawn and no mouse input reaches the controller.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Copies the Axes, Series and Annotations elements into ActualModel, and does so only when the
    /// control loads and on each InvalidatePlot call. Unlike OxyPlot.Wpf, the control has no
    /// template and no renderer, so nothing is drawn and mouse input never reaches
    /// ActualController.
    /// </summary>
    public class PlotView : Control
    {
        public PlotView()
        {
            ActualModel = new PlotModel();
            ActualController = new PlotController();
            Loaded += (s, e) => InvalidatePlot();
        }

        public PlotModel ActualModel { get; }
        public IPlotController ActualController { get; }
        public CultureInfo Culture { get; set; }
        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();
        public ObservableCollection<Annotation> Annotations { get; } = new ObservableCollection<Annotation>();

        /// <summary>Brings the core model up to date with the elements.</summary>
        public void InvalidatePlot(bool updateData = true)
        {
            ActualModel.Culture = Culture;
            ActualModel.Axes.Clear();
            foreach (var axis in Axes) ActualModel.Axes.Add(axis.InternalAxis);
            ActualModel.Series.Clear();
            foreach (var series in Series) ActualModel.Series.Add(series.CreateModel());
            ActualModel.Annotations.Clear();
            foreach (var annotation in Annotations) ActualModel.Annotations.Add(annotation.CreateModel());
            ActualModel.InvalidatePlot(updateData);
        }
    }

    public abstract class Axis : FrameworkElement
    {
        public OxyPlot.Axes.Axis InternalAxis { get; protected set; }

        public OxyPlot.Axes.AxisPosition Position { get { return InternalAxis.Position; } set { InternalAxis.Position = value; } }
        public double Minimum { get { return InternalAxis.Minimum; } set { InternalAxis.Minimum = value; } }
        public double Maximum { get { return InternalAxis.Maximum; } set { InternalAxis.Maximum = value; } }
        public double AbsoluteMinimum { get { return InternalAxis.AbsoluteMinimum; } set { InternalAxis.AbsoluteMinimum = value; } }
        public double AbsoluteMaximum { get { return InternalAxis.AbsoluteMaximum; } set { InternalAxis.AbsoluteMaximum = value; } }
        public double MinimumRange { get { return InternalAxis.MinimumRange; } set { InternalAxis.MinimumRange = value; } }
        public string StringFormat { get { return InternalAxis.StringFormat; } set { InternalAxis.StringFormat = value; } }
    }

    public class TimeSpanAxis : Axis
    {
        public TimeSpanAxis()
        {
            InternalAxis = new OxyPlot.Axes.TimeSpanAxis();
        }
    }

    public abstract class Series : ItemsControl
    {
        public abstract OxyPlot.Series.Series CreateModel();
    }

    public class IntervalBarSeries : Series
    {
        public Color FillColor { get; set; }

        public override OxyPlot.Series.Series CreateModel()
        {
            var series = new OxyPlot.Series.IntervalBarSeries { FillColor = FillColor.ToOxyColor() };
            series.Items.AddRange(Items.OfType<OxyPlot.Series.IntervalBarItem>());
            return series;
        }
    }

    public abstract class Annotation : FrameworkElement
    {
        public abstract OxyPlot.Annotations.Annotation CreateModel();
    }

    public class LineAnnotation : Annotation
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register(nameof(X), typeof(double), typeof(LineAnnotation));

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public Color Color { get; set; }
        public double StrokeThickness { get; set; } = 1;

        public override OxyPlot.Annotations.Annotation CreateModel()
            => new OxyPlot.Annotations.LineAnnotation
            {
                Type = OxyPlot.Annotations.LineAnnotationType.Vertical,
                X = X,
                Color = Color.ToOxyColor(),
                StrokeThickness = StrokeThickness,
            };
    }

    static class ColorExtensions
    {
        public static OxyColor ToOxyColor(this Color c) => OxyColor.FromArgb(c.A, c.R, c.G, c.B);
    }
}
