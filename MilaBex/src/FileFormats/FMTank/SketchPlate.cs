/*
 * A plate whose outline has a bottom edge of length L1, a top edge of length L2 at height Width,
 * and a vertical left side, so it is a trapezoid when L1 and L2 differ. It is built as a
 * horizontal RectangularPlate referenced from the bottom left. It overrides the transverse range,
 * track placement and track count. After the base tracks it adds one extra track parallel to the
 * slanted right edge, shifted 175 units along that edge's normal.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Microsoft.Xna.Framework;
using Point = System.Drawing.Point;

namespace MilaBex.FileFormats.FMTank
{
    [Serializable()]
    public class SketchPlate : RectangularPlate
    {
        public int L1;
        public int L2;
        public int Width;

        public SketchPlate() { }

        /// <summary>
        /// Passes the longer of L1 and L2, together with Width, to the base constructor.
        /// </summary>
        public SketchPlate(int PlateNum, int Row, int Width, int L1, int L2)
            : base(PlateNum, Row, Math.Max(L1, L2), Width, Plate.PlateOrientation.Horizontal, Plate.PlateReference.BottomLeft)
        {
            this.Width = Width;
            this.L1 = L1;
            this.L2 = L2;
        }

        public override PointF GetMinTransversePos()
        {
            return new PointF(0, 0);
        }

        public override PointF GetMaxTransversePos()
        {
            // The X limit is the shorter edge. For example, L1=3000, L2=2000 and Width=1500 give
            // (2000, 1500).
            return new PointF(Math.Min(L1, L2), Width);
        }

        /// <summary>
        /// Every track except the last is stepped from ScanMargin by DefaultTrackWidth minus
        /// Overlap and centred within a 300-unit band; the last track is pushed against the far
        /// edge at Width.
        /// </summary>
        public override float GetTrackY(int trackNumber)
        {
            if (trackNumber + 1 < GetTracksRequired())
            {
                return ScanMargin + trackNumber * (DefaultTrackWidth - Overlap) + (300 - DefaultTrackWidth) / 2;
            }
            else
            {
                return Width - ScanMargin - DefaultTrackWidth - (300 - DefaultTrackWidth) / 2;
            }
        }

        public override void GenerateTracks(ref Graphics g, int overlap)
        {
            base.GenerateTracks(ref g, overlap);

            var a = new Vector2(L1, 0);
            var b = new Vector2(L2, Width);
            
            var direction = b - a;

            // Rotating (dx, dy) to (-dy, dx) gives a normal with negative X when Width is
            // positive. For example, with L1=L2 the normal is (-1,0), so the track moves 175 units
            // left, into the plate.
            var normal = new Vector2(-direction.Y, direction.X);
            normal.Normalize();

            a += normal * 175.0f;
            b += normal * 175.0f;

            var sketchTrack = new Track();
            sketchTrack.Position = new PointF(a.X, a.Y);
            sketchTrack.End = new PointF(b.X, b.Y);

            this.Tracks.Add(sketchTrack);
        }

        public override int GetTracksRequired()
        {
            // Example: Width 1500, ScanMargin 50 and DefaultTrackWidth 250 give ceil(1400/250) = 6
            // tracks.
            return (int)Math.Ceiling((double)(this.Width - 2 * ScanMargin) / (double)DefaultTrackWidth);
        }

        /// <summary>
        /// Corners go bottom-left, bottom-right at L1, top-right at L2, top-left, and the figure is
        /// closed back to the start.
        /// </summary>
        public override GraphicsPath GetNormalPath()
        {

            var gPath = new GraphicsPath();
            Point[] normalPath = {
                                     new Point(0, 0),
                                     new Point(L1, 0),
                                     new Point(L2, Width),
                                     new Point(0, Width)
                                 };

            gPath.StartFigure();
            gPath.AddLines(normalPath);
            gPath.CloseFigure();

            return gPath;
        }
    }
}
