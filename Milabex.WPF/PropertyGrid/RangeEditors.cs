using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace Milabex.WPF.PropertyGrid
{
    /// <summary>
    /// A property editor for a number within a range: a slider beside a text box, both bound to the row's Value.
    /// </summary>
    public abstract class RangePropertyEditor : PropertyEditor
    {
        protected RangePropertyEditor(double minimum, double maximum, double step, bool integer)
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));

            var text = new FrameworkElementFactory(typeof(TextBox));
            text.SetValue(DockPanel.DockProperty, Dock.Right);
            text.SetValue(FrameworkElement.WidthProperty, 50.0);
            text.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            panel.AppendChild(text);

            var slider = new FrameworkElementFactory(typeof(Slider));
            slider.SetValue(RangeBase.MinimumProperty, minimum);
            slider.SetValue(RangeBase.MaximumProperty, maximum);
            slider.SetValue(RangeBase.SmallChangeProperty, step);
            slider.SetValue(RangeBase.LargeChangeProperty, step * 10);
            slider.SetValue(Slider.TickFrequencyProperty, step);
            slider.SetValue(Slider.IsSnapToTickEnabledProperty, integer);
            slider.SetBinding(RangeBase.ValueProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
            panel.AppendChild(slider);

            ValueTemplate = new DataTemplate { VisualTree = panel };
        }
    }

    /// <summary>Flank adjustment in samples (-20..20).</summary>
    public class FlankOffsetIntegerEditor : RangePropertyEditor
    {
        public FlankOffsetIntegerEditor() : base(-20, 20, 1, true) { }
    }

    /// <summary>Which flank position is measured (1..5).</summary>
    public class FlankIndexIntegerEditor : RangePropertyEditor
    {
        public FlankIndexIntegerEditor() : base(1, 5, 1, true) { }
    }

    /// <summary>A percentage (0..100).</summary>
    public class PercentageIntegerEditor : RangePropertyEditor
    {
        public PercentageIntegerEditor() : base(0, 100, 1, true) { }
    }

    /// <summary>The intensity of a modification (0..1, default 0.5).</summary>
    public class ModificationIntensityDoubleEditor : RangePropertyEditor
    {
        public ModificationIntensityDoubleEditor() : base(0, 1, 0.01, false) { }
    }

    /// <summary>The offset of a modification (-1..1).</summary>
    public class ModificationOffsetDoubleEditor : RangePropertyEditor
    {
        public ModificationOffsetDoubleEditor() : base(-1, 1, 0.01, false) { }
    }
}
