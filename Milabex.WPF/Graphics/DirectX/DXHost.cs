using System.Windows.Controls;

namespace Milabex.Graphics.DirectX
{
    /// <summary>
    /// Shows a <see cref="DXImageSource"/> (its DataContext's DXImageSource property, unless Source is set).
    /// </summary>
    public class DXHost : Image
    {
        public DXHost()
        {
            SetBinding(SourceProperty, new System.Windows.Data.Binding("DXImageSource"));
        }
    }
}
