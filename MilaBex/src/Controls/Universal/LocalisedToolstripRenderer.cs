/*
 * A menu renderer that marks a selected item with a translucent dark violet fill over the item's
 * whole bounds instead of the default highlight. All other item backgrounds and all text are left
 * to the base professional renderer.
 */
using System.Windows.Forms;
using System.Drawing;

namespace MilaBex.Controls.Universal
{
    class LocalisedToolstripRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            base.OnRenderItemText(e);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripItem item = e.Item;

            if (item.Selected)
            {
                Rectangle bounds = new Rectangle(Point.Empty, e.Item.Size);
                Color fillColor = Color.FromArgb(64, Color.DarkViolet);
                using (SolidBrush brush = new SolidBrush(fillColor))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
            }
            else
            {
                base.OnRenderMenuItemBackground(e);
            }
        }
    }
}
