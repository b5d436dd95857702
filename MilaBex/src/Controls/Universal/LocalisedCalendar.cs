/*
 * Draws a month calendar as a six-by-seven grid of days, with a title and weekday header. The user
 * picks a day by clicking and changes month by dragging vertically. OnResize lays out the header
 * and day rectangles, then MakeBmp renders the shown month and its two neighbours into cached
 * bitmaps through MakeMonth, which also fills dateList with the 42 dates of the grid. OnPaint only
 * draws those bitmaps, sliding them by the drag offset while a drag is running. Any change to
 * ShownDate or SelectedDate must be followed by MakeBmp, because the highlight and the dates are
 * built into the bitmaps.
 */
using MilaBex.Controls.Universal;
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Resources;
using System.Globalization;

namespace MilaBex.Controls.Universal
{
    public class LocalisedCalendar : Control
    {
        private DateTime _selectedDate;
        [Category("Calendar")]
        [Description("Selected Date")]
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            // Strips the time of day so that the Equals checks in MakeMonth, which compare against
            // midnight dates, match the selected cell.
            set { _selectedDate = new DateTime(value.Year, value.Month, value.Day); }
        }

        /// <summary>
        /// Height of the title band; the weekday header row starts at this Y and is just as tall,
        /// so the day grid begins at twice this value.
        /// </summary>
        private const int headHeight = 35;
        private const int sideGap = 5;
        /// <summary>
        /// topGap and bottomGap only shrink the grid height in OnResize: a 385-pixel control gives
        /// rows of (385 - 35 - 35 - 35) / 6 ≈ 46.7 pixels, filling Y 70 to 350 and leaving 35
        /// pixels free at the bottom.
        /// </summary>
        private const int bottomGap = 35;
        private const int topGap = 35;

        /// <summary>
        /// Month being displayed, which can differ from SelectedDate after a drag; MakeMonth uses
        /// only its year and month.
        /// </summary>
        private DateTime ShownDate;
        /// <summary>
        /// Six week rows of seven day cells, laid out in OnResize; dateList holds the date for cell
        /// [r][c] at index r * 7 + c.
        /// </summary>
        private RectangleF[][] dayBox = new RectangleF[6][];
        private RectangleF[] columnBox = new RectangleF[7];
        private DateTime[] dateList = new DateTime[42];

        #region mouse control

        private Point mouseDown;
        private bool dragMode = false;
        /// <summary>
        /// Drag offset read by OnPaint; only its Y is used.
        /// </summary>
        private Point dragPoint;

        #endregion

        #region bitmaps

        private Bitmap calendarBmp;
        private Bitmap calendarBmpBefore;
        private Bitmap calendarBmpAfter;

        #endregion

        #region common controls

        private LocalisedCommon common;

        #endregion

        public LocalisedCalendar()
        {
            common = new LocalisedCommon();

            this.DoubleBuffered = true;
            ShownDate = DateTime.Today;
            // Rows must exist before the first resize, because OnResize writes into every cell.
            for (int i = 0; i < dayBox.GetLength(0); i++)
            {
                dayBox[i] = new RectangleF[7];
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            mouseDown = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.Button == MouseButtons.Left)
            {
                Point delta = e.Location.Subtract(mouseDown);
                // A move counts as a drag only once it passes a twelfth of a cell in either
                // direction, so small jitters during a click don't start sliding the view.
                if (Math.Abs(delta.X) > dayBox[0][0].Width / 12 || Math.Abs(delta.Y) > dayBox[0][0].Height / 12)
                {
                    dragMode = true;
                    dragPoint = delta;

                    // Amplifies the vertical offset by 1.5 and caps it at the control height,
                    // keeping its sign; with Height 300 a delta of 100 gives 150 and a delta of
                    // -250 gives -300.
                    dragPoint.Y = (int)(Math.Sign(dragPoint.Y) * Math.Min(Math.Abs(dragPoint.Y * 1.5), Height));
                    Invalidate();
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Measured from the press point on the raw mouse position, not on the amplified
            // dragPoint.
            Point delta = e.Location.Subtract(mouseDown);

            if (dragMode)
            {
                // Clearing the flag first makes the following Invalidate paint the unshifted
                // bitmap, whether or not the month changed.
                dragMode = false;
                // Only drags past a quarter of the height change month; downward moves go back
                // one month, upward forward.
                if (Math.Abs(delta.Y) > this.Height / 4)
                {
                    ShownDate = ShownDate.AddMonths(-Math.Sign(delta.Y));
                    MakeBmp();
                }

                Invalidate();
                return;
            }

            // Outside drag mode, a release more than one cell away from the press is not treated
            // as a click on any day.
            if (Math.Abs(delta.X) > dayBox[0][0].Width || Math.Abs(delta.Y) > dayBox[0][0].Height)
            {
                return;
            }

            // Hit-tests the cells against dateList, which holds the shown month's grid only
            // because MakeBmp builds that month last.
            for (int i = 0; i < dayBox.GetLength(0); i++)
            {
                for (int j = 0; j < dayBox[0].GetLength(0); j++)
                {
                    if (dayBox[i][j].Contains(e.Location))
                    {
                        SelectedDate = dateList[i * 7 + j];
                        // Because the view follows the selection, clicking a grey day from a
                        // neighbouring month moves the view to that month.
                        ShownDate = SelectedDate;
                        MakeBmp();
                        Invalidate();
                        return;
                    }
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            SizeF size = new SizeF();
            size.Height = (float)(this.Height - headHeight - topGap - bottomGap) / dayBox.GetLength(0);
            // Example: Width 281 gives columns of (281 - 10 - 1) / 7 ≈ 38.6 pixels starting at X
            // 5, so the last column's right edge falls at 275.
            size.Width = (float)(this.Width - (sideGap * 2) - 1) / dayBox[0].GetLength(0);

            for (int a = 0; a < columnBox.GetLength(0); a++)
            {
                columnBox[a].X = sideGap + a * size.Width;
                columnBox[a].Y = headHeight;
                columnBox[a].Width = size.Width;
                columnBox[a].Height = headHeight;
                for (int b = 0; b < dayBox.GetLength(0); b++)
                {
                    dayBox[b][a].X = sideGap + a * size.Width;
                    dayBox[b][a].Y = (headHeight * 2) + b * size.Height;
                    dayBox[b][a].Size = size;
                }
            }
            // The bitmaps are sized to the control, so they must be rebuilt after every resize.
            MakeBmp();
        }

        /// <summary>
        /// paint
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (dragMode == false)
            {
                e.Graphics.DrawImage(calendarBmp, 0, 0);
                return;
            }

            // While dragging, the shown month slides by the amplified offset, and the neighbour it
            // uncovers fills the gap.
            e.Graphics.DrawImage(calendarBmp, 0, dragPoint.Y);
            int grayCutoff = 0;
            // Once the slide passes half the height, grayCutoff moves the translucent overlay from
            // the incoming month onto the outgoing one.
            if (Math.Abs(dragPoint.Y) > this.Height / 2)
            {
                grayCutoff = Height;
            }
            
            using (SolidBrush bb = new SolidBrush(Color.FromArgb(128, Color.LightGray)))
            {
                if (dragPoint.Y > 0)
                {
                    // Dragging down reveals the previous month above the current one; the black
                    // line marks the seam between them.
                    e.Graphics.DrawImage(calendarBmpBefore, 0, dragPoint.Y - Height);
                    e.Graphics.FillRectangle(bb, 0, dragPoint.Y - Height + grayCutoff, Width, Height);
                    e.Graphics.DrawLine(Pens.Black, 0, dragPoint.Y, Width, dragPoint.Y);
                }
                else
                {
                    // Dragging up reveals the next month below the current one.
                    e.Graphics.DrawImage(calendarBmpAfter, 0, dragPoint.Y + Height);
                    e.Graphics.FillRectangle(bb, 0, dragPoint.Y + Height - grayCutoff, Width, Height);
                    e.Graphics.DrawLine(Pens.Black, 0, dragPoint.Y + Height, Width, dragPoint.Y + Height);
                }
            }
        }

        private Bitmap MakeMonth(DateTime date, bool updateDayList)
        {
            return MakeMonth(date, this.Size, updateDayList);
        }

        private Bitmap MakeMonth(DateTime date, Size size, bool updateDayList)
        {
            #region start/end date calculation

            // Rewinds the 1st to the Sunday of its week, then moves forward by the culture's first
            // day of week. Example: with Sunday first and the 1st on a Wednesday, this steps back
            // three days into the previous month.
            DateTime startDate = new DateTime(date.Year, date.Month, 1);
            TimeSpan TS = new TimeSpan((int)startDate.DayOfWeek, 0, 0, 0);
            DayOfWeek dow = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            startDate = startDate.Subtract(TS);
            startDate = startDate.Add(new TimeSpan((int)dow, 0, 0, 0));

            // If that lands on the 1st or later, the grid moves back a week, so the first cell
            // always falls in the previous month; with Monday first and the 1st on a Monday, the
            // start would be the 1st itself and becomes the Monday before.
            if (startDate.Month == date.Month)
            {
                startDate = startDate.AddDays(-7);
            }

            #endregion

            // The caller owns the returned bitmap; MakeBmp disposes the previous one before
            // replacing it.
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            Graphics g = Graphics.FromImage(bmp);
            g.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height);
            g.FillRectangles(common.FillBrush, columnBox);
            g.DrawRectangles(Pens.Black, columnBox);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            for (int c = 0; c < columnBox.Length; c++)
            {
                using (Font boldFont = new Font(this.Font, FontStyle.Bold))
                {
                    // Weekday names follow the dates of the first row, so the header respects the
                    // culture's first day of week.
                    g.DrawString(startDate.Add(new TimeSpan(c, 0, 0, 0, 0)).ToString("ddd"), boldFont, common.TextBrush, columnBox[c], sf);
                }

            }

            Rectangle rect = new Rectangle(0, 0, this.Width, headHeight);
            g.DrawString(date.ToString("MMMM yyyy"), this.Font, Brushes.Black, rect, sf);

            for (int r = 0; r < dayBox.GetLength(0); r++)
            {
                for (int c = 0; c < dayBox[0].GetLength(0); c++)
                {
                    // Cell dates run on one day at a time from startDate across all 42 cells,
                    // covering the month plus parts of its neighbours.
                    DateTime dayDate = startDate.Add(new TimeSpan((r * 7) + c, 0, 0, 0));
                    // Written on every call, so dateList always reflects whichever month was built
                    // last.
                    dateList[(r * 7) + c] = dayDate;
                    Brush fillB = ((dayDate.DayOfWeek == DayOfWeek.Saturday) || (dayDate.DayOfWeek == DayOfWeek.Sunday)) ? Brushes.LightGray : Brushes.White;
                    Brush textB = dayDate.Month == date.Month ? Brushes.Black : Brushes.Gray;

                    // The selected day replaces weekend shading and grey out-of-month text with
                    // the purple fill and white text.
                    if (dayDate.Equals(SelectedDate))
                    {
                        fillB = common.FillBrush;
                        textB = common.TextBrush;
                    }

                    g.FillRectangles(fillB, new RectangleF[] { dayBox[r][c] });

                    if (dayDate.Equals(SelectedDate) == false)
                    {
                        // Today gets a translucent purple tint over its normal fill, but only when
                        // it is not also the selected day.
                        if (dayDate.Equals(DateTime.Today)) //today
                        {
                            using (SolidBrush todayBrush = new SolidBrush(Color.FromArgb(64, 84, 22, 110)))
                            {
                                g.FillRectangles(todayBrush, new RectangleF[] { dayBox[r][c] });
                            }
                        }
                    }

                    g.DrawString(dayDate.Day.ToString(), this.Font, textB, dayBox[r][c], sf);
                }
                g.DrawRectangles(Pens.Black, dayBox[r]);
            }

            sf.Dispose();
            g.Dispose();
            return bmp;
        }

        /// <summary>
        /// Builds the previous, next and shown months in that order; the shown month must come last
        /// so that dateList matches what is displayed and clicked.
        /// </summary>
        private void MakeBmp()
        {
            DateTime calDate = ShownDate.AddMonths(-1);
            DateTime calDateAfter = ShownDate.AddMonths(1);

            if (calendarBmpBefore != null) calendarBmpBefore.Dispose();
            calendarBmpBefore = MakeMonth(calDate, false);
            if (calendarBmpAfter != null) calendarBmpAfter.Dispose();
            calendarBmpAfter = MakeMonth(calDateAfter, false);
            if (calendarBmp != null) calendarBmp.Dispose();
            calendarBmp = MakeMonth(ShownDate, true);
        }
    }
}
