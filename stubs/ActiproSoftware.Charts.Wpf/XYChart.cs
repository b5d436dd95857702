// Stand-in for Actipro's XYChart and LineSeries (Charts WPF library): draws each visible series as a line
// over shared axes scaled to all visible points, with the ranges written at the axis ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/charts", "ActiproSoftware.Windows.Controls.Charts")]

namespace ActiproSoftware.Windows.Controls.Charts
{
    /// <summary>A line through the items of <see cref="ItemsSource"/>, read by <see cref="XPath"/> and <see cref="YPath"/>.</summary>
    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(LineSeries), new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty XPathProperty = DependencyProperty.Register(
            "XPath", typeof(string), typeof(LineSeries), new FrameworkPropertyMetadata(null, OnSeriesChanged));

        public static readonly DependencyProperty YPathProperty = DependencyProperty.Register(
            "YPath", typeof(string), typeof(LineSeries), new FrameworkPropertyMetadata(null, OnSeriesChanged));

        static LineSeries()
        {
            VisibilityProperty.OverrideMetadata(typeof(LineSeries), new PropertyMetadata(Visibility.Visible, OnSeriesChanged));
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string XPath
        {
            get { return (string)GetValue(XPathProperty); }
            set { SetValue(XPathProperty, value); }
        }

        public string YPath
        {
            get { return (string)GetValue(YPathProperty); }
            set { SetValue(YPathProperty, value); }
        }

        internal XYChart Chart { get; set; }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (LineSeries)d;
            if (e.OldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= series.OnItemsChanged;
            if (e.NewValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += series.OnItemsChanged;
            series.Chart?.InvalidateVisual();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Chart?.InvalidateVisual();
        }

        private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)d).Chart?.InvalidateVisual();
        }

        /// <summary>The series' points; items whose values are missing or not numbers are skipped.</summary>
        internal List<Point> GetPoints()
        {
            var points = new List<Point>();
            if (ItemsSource == null)
                return points;
            foreach (object item in ItemsSource)
            {
                double? x = ReadValue(item, XPath), y = ReadValue(item, YPath);
                if (x.HasValue && y.HasValue && !double.IsNaN(x.Value) && !double.IsNaN(y.Value))
                    points.Add(new Point(x.Value, y.Value));
            }
            return points;
        }

        private static double? ReadValue(object item, string path)
        {
            object value = item;
            foreach (string name in (path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var property = value?.GetType().GetProperty(name);
                if (property == null)
                    return null;
                value = property.GetValue(value, null);
            }
            try
            {
                return value == null ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return null;
            }
        }
    }

    [ContentProperty("Series")]
    public class XYChart : FrameworkElement
    {
        private static readonly Brush[] Palette = { Brushes.RoyalBlue, Brushes.OrangeRed, Brushes.ForestGreen, Brushes.DarkViolet, Brushes.Goldenrod, Brushes.Teal, Brushes.Crimson, Brushes.SaddleBrown };
        private const double AxisMargin = 48;
        private readonly ObservableCollection<LineSeries> series = new ObservableCollection<LineSeries>();

        public XYChart()
        {
            series.CollectionChanged += OnSeriesCollectionChanged;
        }

        public Collection<LineSeries> Series => series;

        protected override IEnumerator LogicalChildren => series.GetEnumerator();

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (LineSeries old in e.OldItems)
                {
                    old.Chart = null;
                    RemoveLogicalChild(old);
                }
            if (e.NewItems != null)
                foreach (LineSeries added in e.NewItems)
                {
                    added.Chart = this;
                    AddLogicalChild(added);
                }
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(double.IsInfinity(availableSize.Width) ? 300 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 200 : availableSize.Height);
        }

        protected override void OnRender(DrawingContext dc)
        {
            var plot = new Rect(AxisMargin, 8, Math.Max(0, ActualWidth - AxisMargin - 8), Math.Max(0, ActualHeight - AxisMargin / 2 - 8));
            var axisPen = new Pen(Brushes.Gray, 1);
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            dc.DrawLine(axisPen, plot.BottomLeft, plot.TopLeft);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);

            var lines = series.Select((s, i) => new { Points = s.Visibility == Visibility.Visible ? s.GetPoints() : new List<Point>(), Brush = Palette[i % Palette.Length] })
                .Where(l => l.Points.Count > 0).ToList();
            if (lines.Count == 0 || plot.Width <= 0 || plot.Height <= 0)
                return;
            var all = lines.SelectMany(l => l.Points).ToList();
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X), minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            if (maxX == minX) { minX -= 1; maxX += 1; }
            if (maxY == minY) { minY -= 1; maxY += 1; }
            Func<Point, Point> toScreen = p => new Point(
                plot.Left + (p.X - minX) / (maxX - minX) * plot.Width,
                plot.Bottom - (p.Y - minY) / (maxY - minY) * plot.Height);

            foreach (var line in lines)
            {
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(toScreen(line.Points[0]), false, false);
                    context.PolyLineTo(line.Points.Skip(1).Select(toScreen).ToList(), true, false);
                }
                geometry.Freeze();
                dc.DrawGeometry(null, new Pen(line.Brush, 1.5), geometry);
            }

            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            Action<double, Point, bool> label = (value, at, rightAligned) =>
            {
                var text = new FormattedText(value.ToString("G4", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Segoe UI"), 10, Brushes.Black, pixelsPerDip);
                dc.DrawText(text, rightAligned ? new Point(at.X - text.Width - 2, at.Y - text.Height / 2) : new Point(at.X - text.Width / 2, at.Y + 2));
            };
            label(minY, plot.BottomLeft, true);
            label(maxY, plot.TopLeft, true);
            label(minX, plot.BottomLeft, false);
            label(maxX, plot.BottomRight, false);
        }
    }
}
