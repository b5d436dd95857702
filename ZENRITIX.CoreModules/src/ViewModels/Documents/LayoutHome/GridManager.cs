/*
 * Holds grid and magnet snapping settings for the layout view and applies the grid part.
 * SnapToGrid rounds a point to the nearest grid intersection. GetSnapCorner picks which corner of
 * a selection a drag point lies toward by comparing the point with the selection's centre.
 */
using Milabex.Core;
using System;
using System.Windows;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    public class GridManager
    {
        public bool GridSnappingEnabled { get; set; }

        public double GridSize { get; set; }

        public bool MagnetSnappingEnabled { get; set; }

        public double MagnetSnapRange { get; set; }

        /// <summary>
        /// Starts with a 10-unit grid and grid snapping on; magnet snapping stays off with a range
        /// of 0.
        /// </summary>
        public GridManager()
        {
            GridSize = 10;
            GridSnappingEnabled = true;
        }

        /// <summary>
        /// The alt flag inverts the setting, so the point is snapped exactly when
        /// GridSnappingEnabled and useAltBehavior differ. Math.Round rounds halves to even: with
        /// GridSize 10, (14, 25) becomes (10, 20).
        /// </summary>
        public Point SnapToGrid(Point point, bool useAltBehavior)
        {
            if (GridSnappingEnabled)
            {
                if (useAltBehavior)
                {
                    return point;
                }
                else
                {
                    return new Point(Math.Round(point.X / GridSize) * GridSize, Math.Round(point.Y / GridSize) * GridSize);
                }
            }
            else
            {
                if (useAltBehavior)
                {
                    return new Point(Math.Round(point.X / GridSize) * GridSize, Math.Round(point.Y / GridSize) * GridSize);
                }
                else
                {
                    return point;
                }
            }
        }

        /// <summary>
        /// A point exactly on the centre's X or Y counts as right or bottom, so the centre itself
        /// gives BottomRight.
        /// </summary>
        public GridSnapCorner GetSnapCorner(Point worldDragPoint, Rect selectionBounds)
        {
            var center = selectionBounds.GetCenter();

            if (worldDragPoint.X < center.X)
            {
                if (worldDragPoint.Y < center.Y)
                {
                    return GridSnapCorner.TopLeft;
                }
                else
                {
                    return GridSnapCorner.BottomLeft;
                }
            }
            else
            {
                if (worldDragPoint.Y < center.Y)
                {
                    return GridSnapCorner.TopRight;
                }
                else
                {
                    return GridSnapCorner.BottomRight;
                }
            }
        }

        public void SaveSettings()
        {

        }

        public void LoadSettings()
        {
            
        }
    }
}
