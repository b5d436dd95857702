/*
 * A tab control that paints its whole surface itself. Unselected tabs are drawn as purple boxes
 * with white text, and the selected tab as a white area whose black outline joins the tab to the
 * page body. Alignment is forced to Top when the handle is created, which matches the outline's
 * shape. The IUniversalControl calls are passed on to every page, and SetPageImages supplies the
 * ImageList that pages index into while universal mode is on.
 */
using MilaBex.Controls.Universal;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MilaBex.Controls.Universal
{
    public class LocalisedTabControl : TabControl, IUniversalControl
    {
        private bool _enabled;
        [Localizable(true)]
        private string _text;
        private Image _universalImage;

        StringFormat sf = new StringFormat();
        Brush milabexBrush = new SolidBrush(Color.FromArgb(84, 22, 110));

        public LocalisedTabControl()
        {
            // User painting with double buffering sends all drawing through OnPaint without
            // flicker, and ResizeRedraw repaints the control whenever its size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            _enabled = false;
            DrawMode = TabDrawMode.OwnerDrawFixed;
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            BackgroundImageLayout = ImageLayout.Center;
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();
            Alignment = TabAlignment.Top;
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            e.Graphics.FillRectangle(Brushes.White, 0, 0, this.Width, this.Height);

            for (int i = 0; i < this.TabCount; i++)
            {
                Rectangle r = GetTabRect(i);
                // The selected tab is skipped here and drawn last, so its outline lies over its
                // neighbours.
                if (i != this.SelectedIndex)
                {
                    e.Graphics.FillRectangle(milabexBrush, r);
                    e.Graphics.DrawRectangle(Pens.White, r);

                    e.Graphics.DrawString(TabPages[i].Text, Font, Brushes.White, r, sf);
                }
            }

            // With no selection, for example when there are no pages, only the unselected tabs are
            // drawn.
            if (this.SelectedIndex < 0) return;
            Rectangle sr = GetTabRect(this.SelectedIndex);
            int tabTop = GetTabRect(0).Left;
            // Traces from the bottom-left of the tab strip down and around the page body, back
            // along the strip to the selected tab and over its top, so the tab and page form one
            // shape with no line under the selected tab.
            Point[] selectedBorder = {
                                         new Point(tabTop, sr.Bottom),
                                         new Point(tabTop, this.Height - Margin.Bottom),
                                         new Point(this.Width - Margin.Right, this.Height - Margin.Bottom),
                                         new Point(this.Width - Margin.Right, sr.Bottom),
                                         new Point(sr.Right, sr.Bottom),
                                         new Point(sr.Right, sr.Top),
                                         new Point(sr.Left, sr.Top),
                                         new Point(sr.Left, sr.Bottom)
                                     };

            e.Graphics.FillPolygon(Brushes.White, selectedBorder);
            e.Graphics.DrawPolygon(Pens.Black, selectedBorder);

            e.Graphics.DrawString(TabPages[SelectedIndex].Text, Font, Brushes.Black, sr, sf);
        }

        #region IUniversalControl Members

        public void SetImage(Image universal)
        {
            _universalImage = universal;
        }

        public void UniversalEnabled()
        {
            _enabled = true;

            // The foreach casts each page, so every page must be a LocalisedTabPage or an
            // InvalidCastException is thrown.
            foreach (LocalisedTabPage p in TabPages)
            {
                p.UniversalEnabled();
            }
        }

        public void UniversalDisabled()
        {
            _enabled = false;

            foreach (LocalisedTabPage p in TabPages)
            {
                p.UniversalDisabled();
            }
        }
        #endregion

        #region specialized fix

        public void SetPageImage(int index, Image universal)
        {
            TabPages[index].BackgroundImage = universal;
        }

        public void SetPageImages(ImageList universal)
        {
            ImageList = universal;
        }

        #endregion
    }
}
