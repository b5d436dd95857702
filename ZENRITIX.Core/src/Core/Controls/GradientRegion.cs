/*
 * Describes one band of a vertical gradient by its start and end ratios of a target height and the
 * colors at its top and bottom, and draws it with optional grip, separator and selection marks.
 * Active is a hover flag that GradientPanel sets and passes back as the grip option.
 */
using System.Windows;
using System.Windows.Media;

namespace ZENRITIX.Core.Controls
{
	public class GradientRegion
	{
		/// <summary>
		/// Grip height in WPF units; GradientPanel also uses it as the hit zone above a region's
		/// end.
		/// </summary>
		public const int GRAB_HEIGHT = 7;

		double startRatio;
		double endRatio;
		Color startColor;
		Color endColor;
		bool active;

		public GradientRegion ()
		{
			startRatio = 0f;
			endRatio = 0;
			startColor = Colors.Red;
			endColor = Colors.BlanchedAlmond;
			active = false;
		}

		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		public double StartRatio
		{
			get { return startRatio; }
			set { startRatio = value; }
		}

		public double EndRatio
		{
			get { return endRatio; }
			set { endRatio = value; }
		}

		public Color StartColor
		{
			get { return startColor; }
			set { startColor = value; }
		}

		public Color EndColor
		{
			get { return endColor; }
			set { endColor = value; }
		}

		public GradientRegion Clone ()
		{
			return new GradientRegion
			{
				StartRatio = startRatio,
				EndRatio = endRatio,
				StartColor = startColor,
				EndColor = endColor,
				Active = active,
			};
		}

		public void Draw ( DrawingContext drawingContext, Rect target, bool drawGrab, bool drawBorder, bool drawSelected )
		{
			// An angle of 90 degrees runs the gradient top to bottom, so StartColor sits at
			// StartRatio.
			LinearGradientBrush brush = new LinearGradientBrush ( startColor, endColor, 90.0 );
			Pen outlinePen = new Pen ( Brushes.Black, 1 );

			double startY = target.Height * startRatio + target.Top;
			double endY = target.Height * endRatio + target.Top;

			if ( endY < startY )
				return;

			// One unit is added to the height so neighbouring bands overlap at the seam; equal
			// ratios still draw a one-unit strip.
			Rect gradientRegion = new Rect ( 0, startY, target.Width, endY - startY + 1 );

			drawingContext.DrawRectangle ( brush, null, gradientRegion );

			if ( drawGrab )
			{
				Rect grip = new Rect ( 0, gradientRegion.Bottom - GradientRegion.GRAB_HEIGHT, target.Width, GradientRegion.GRAB_HEIGHT );
				drawingContext.DrawRectangle ( Brushes.White, outlinePen, grip );
			}
			else if ( drawBorder )
			{
				drawingContext.DrawLine ( outlinePen, new Point ( 0, gradientRegion.Bottom - 1 ), new Point ( target.Width, gradientRegion.Bottom - 1 ) );
			}

			// The 3-unit pen is inset by 1.5 so its stroke stays inside the band; bands of 5 units
			// or less get no frame.
			if ( drawSelected && endY - startY > 5 )
			{
				Rect inner = new Rect ( 0, startY + 1.5, target.Width, endY - ( startY + 3 ) );
				drawingContext.DrawRectangle ( null, new Pen ( Brushes.Red, 3 ), inner );
			}
		}
	}
}
