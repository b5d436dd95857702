/*
 * Provides geometry helpers for layout items in world space. They compute the bounding rectangle
 * of a set of items and its centre, rotate items about a point, and map world positions to screen
 * positions. RotateItems ties these together: it finds the centre of all items once, then rotates
 * each item's position and angle about that centre.
 */
using ZENRITIX.Core.WPF;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.Core.Maths
{
    public class TransformationHelper
    {
        public static Vector2 CalculateRotationCenter(List<ILayoutItem> scans)
        {
            return GetRectangleCenter(GetBoundingRectangle(scans));
        }

        public static Rect GetBoundingRectangle(List<ILayoutItem> scans, bool scansOnly = false)
        {
            // Starts from opposite extremes so the first counted item sets both corners. If no
            // item is counted, the result is built from these sentinels rather than being an empty
            // rectangle.
            Point minXminY = new Point(Double.MaxValue, Double.MaxValue);
            Point maxXmaxY =  new Point(Double.MinValue, Double.MinValue);
      
            foreach (ILayoutItem s in scans)
            {
                // With scansOnly false every item counts; with it true only CSCAN, IMAGE and
                // LAYERIMAGE items do. Example: bounds (0,0,10,10) and (20,5,10,10) give corners
                // (0,0) and (30,15).
                if ((s.SourceType == "CSCAN" || s.SourceType == "IMAGE" || s.SourceType == "LAYERIMAGE") || !scansOnly)
                {
                    minXminY = new Point(Math.Min(s.WorldBounds.X, minXminY.X), Math.Min(s.WorldBounds.Y, minXminY.Y));
                    maxXmaxY = new Point(Math.Max(s.WorldBounds.X + s.WorldBounds.Width, maxXmaxY.X), Math.Max(s.WorldBounds.Y + s.WorldBounds.Height, maxXmaxY.Y));
                }
            }

            return new Rect(minXminY, maxXmaxY);
        }

        public static Vector2 GetRectangleCenter(Rect rect)
        {
            // For a rectangle from (0,0) to (30,15) this gives (15, 7.5).
            return new Vector2((float)(rect.Left + (rect.Width / 2)), (float)(rect.Top + (rect.Height / 2)));
        }

        // angle is is in radians.
        public static void RotateItem(ILayoutItem item, Vector2 center, float deltaAngle)
        {            
            Vector2 vCenterToPoint = new Vector2((float)item.Position.X, (float)item.Position.Y) - center;

            // Example: with centre (0,0), position (1,0) and deltaAngle π/2, the position moves to
            // (0,-1) and Rotation drops by π/2, so the item's orientation turns with its position.
            var rMatrix = Matrix.RotationZ(-deltaAngle);

            // Rotate vCenterToPoint by deltaAngle (negate for clockwise). 
            Vector2 translatedPoint = (Vector2)Vector2.Transform(vCenterToPoint, rMatrix);
            // Move the point back out from the center by the magnitude            
            Vector2 newPoint = center + translatedPoint;

            // Update the layout item.
            item.Position = new Point(newPoint.X, newPoint.Y);
            item.Rotation -= deltaAngle;        
        }

        public static Vector2 ConvertToScreenSpace(Vector2 position,Rect displayBounds,double displayZoom)
        {
            // Subtracts the display's top-left corner and divides by zoom. For position (150,80),
            // bounds starting at (100,50) and zoom 2, the result is (25,15).
            return new Vector2( (float)((position.X - displayBounds.Left) / displayZoom), (float)((position.Y -displayBounds.Top) / displayZoom));
        }

        public static void RotateItems(List<ILayoutItem> items ,float angle)
        {
            // The centre is taken once, before any item moves, so every item turns about the same
            // point.
            Vector2 rotationCenter = CalculateRotationCenter(items);

            foreach (ILayoutItem s in items)
            {
                RotateItem(s, rotationCenter, angle);
            }
        }
    }
}
