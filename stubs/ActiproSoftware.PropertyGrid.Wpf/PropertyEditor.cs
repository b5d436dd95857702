// Stand-in for Actipro's property editors (PropertyGrid WPF library): an [Editor] attribute with this base
// type gives a property its own value template.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Editors
{
    public class PropertyEditor : DependencyObject
    {
        public static readonly DependencyProperty ValueTemplateProperty = DependencyProperty.Register(
            "ValueTemplate", typeof(DataTemplate), typeof(PropertyEditor), new PropertyMetadata(null));

        /// <summary>The template of the value cell; its data context is the row's data accessor (bind to Value).</summary>
        public DataTemplate ValueTemplate
        {
            get { return (DataTemplate)GetValue(ValueTemplateProperty); }
            set { SetValue(ValueTemplateProperty, value); }
        }
    }
}
