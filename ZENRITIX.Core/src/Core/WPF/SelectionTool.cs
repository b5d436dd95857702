/*
 * Draws a dashed, unfilled selection rectangle between two corner points held as plain properties;
 * the caller sets P1 and P2 and calls Render from its drawing pass, choosing black or white dashes
 * through invertTools so the outline stays visible on light or dark content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZENRITIX.Core.Extensions;
using System.Windows.Threading;

namespace ZENRITIX.Core.WPF{
	public class SelectionTool
	{
		Rect displayBounds;
		Pen whitePen = null;
		Pen blackPen = null;
		Point p1;
		Point p2;
		bool active = false;

		double displayZoom = 1.0;

		public SelectionTool()
		{
			whitePen = new Pen(Brushes.White, 1);
			whitePen.DashStyle = DashStyles.Dash;
			blackPen = new Pen(Brushes.Black, 1);
			blackPen.DashStyle = DashStyles.Dash;
		}

		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		public double DisplayZoom
		{
			get { return displayZoom; }
			set { displayZoom = value; }
		}

		public Rect DisplayBounds
		{
			get { return displayBounds; }
			set
			{
				displayBounds = value;
			}
		}
		
		public Point P1
		{
			get { return p1; }
			set { p1 = value; }
		}

		public Point P2
		{
			get { return p2; }
			set { p2 = value; }
        }

		public void Render(bool invertTools, DrawingContext drawingContext)
		{
			Point p1d = new Point(DisplayBounds.Width / 2.0 + (p1.X + DisplayBounds.X) / DisplayZoom, DisplayBounds.Height / 2.0 + (p1.Y + DisplayBounds.Y) / DisplayZoom);
			Point p2d = new Point(DisplayBounds.Width / 2.0 + (p2.X + DisplayBounds.X) / DisplayZoom, DisplayBounds.Height / 2.0 + (p2.Y + DisplayBounds.Y) / DisplayZoom);
			// Rect takes the smaller and larger coordinates of the two points, so dragging up and
			// left works too: corners (50,40) and (10,20) give a 40 by 20 rectangle at (10,20).
			Rect rect = new Rect(p1d, p2d);
			if (invertTools)
				drawingContext.DrawRectangle(null, blackPen, rect);
			else
				drawingContext.DrawRectangle(null, whitePen, rect);
		}
	}
}
