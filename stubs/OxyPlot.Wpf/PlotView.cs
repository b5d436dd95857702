// Stand-in for OxyPlot.Wpf's PlotView (a renderer, not served for net48): holds the PlotModel that
// scripts bind; the real package draws it, this one shows nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public void InvalidatePlot(bool updateData = true)
        {
            Model?.InvalidatePlot(updateData);
        }
    }
}
