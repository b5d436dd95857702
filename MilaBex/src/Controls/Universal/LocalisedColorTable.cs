using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls.Universal
{
    /// <summary>
    /// Describes the colors used on the milabex remote when using a context menu strip as a legacy applet.
    /// </summary>
    public class LocalisedColorTable : ProfessionalColorTable
    {

        /// <summary>
        /// Gets the solid color to use when the selected item is rendered with borders.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Drawing.Color"/> for selected items; otherwise, Color.Transparent.</returns>
        public override Color ButtonSelectedHighlight
        {
            get
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the solid color to use when the selected item is rendered with borders.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Drawing.Color"/> for selected items; otherwise, Color.Black.</returns>
        public override Color ButtonSelectedHighlightBorder
        {
            get
            {
                return Color.Black;
            }
        }
    }
}
