// Stand-in for AForge.Imaging.BlobCounter of AForge.NET 2.2 (not served): own connected-component
// labelling. Every pixel brighter than 0 (in any channel) belongs to an object; pixels that touch,
// diagonals included, form one blob.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AForge.Imaging
{
    public enum ObjectsOrder { None, Size, Area, YX, XY }

    public class BlobCounter
    {
        private Rectangle[] rectangles = new Rectangle[0];

        public BlobCounter() { }

        public BlobCounter(Bitmap image)
        {
            ProcessImage(image);
        }

        public int MinWidth { get; set; } = 1;
        public int MinHeight { get; set; } = 1;
        public int MaxWidth { get; set; } = int.MaxValue;
        public int MaxHeight { get; set; } = int.MaxValue;
        /// <summary>When true a blob is dropped only if both its sides break the limits; else if either does.</summary>
        public bool CoupledSizeFiltering { get; set; }
        public bool FilterBlobs { get; set; }
        public ObjectsOrder ObjectsOrder { get; set; } = ObjectsOrder.None;

        public int ObjectsCount { get { return rectangles.Length; } }

        public void ProcessImage(Bitmap image)
        {
            var gray = ImageData.FromBitmap(image);
            int[] labels;
            var blobs = Label(gray, out labels);
            IEnumerable<Blob> kept = blobs;
            if (FilterBlobs)
                kept = kept.Where(b => Keep(b.Rect.Width, b.Rect.Height, MinWidth, MinHeight, MaxWidth, MaxHeight, CoupledSizeFiltering));
            switch (ObjectsOrder)
            {
                case ObjectsOrder.Size:
                    kept = kept.OrderByDescending(b => b.Rect.Width * b.Rect.Height);
                    break;
                case ObjectsOrder.Area:
                    kept = kept.OrderByDescending(b => b.Area);
                    break;
                case ObjectsOrder.XY:
                    kept = kept.OrderBy(b => b.Rect.X).ThenBy(b => b.Rect.Y);
                    break;
                case ObjectsOrder.YX:
                    kept = kept.OrderBy(b => b.Rect.Y).ThenBy(b => b.Rect.X);
                    break;
            }
            rectangles = kept.Select(b => b.Rect).ToArray();
        }

        public Rectangle[] GetObjectsRectangles()
        {
            return (Rectangle[])rectangles.Clone();
        }

        internal static bool Keep(int width, int height, int minWidth, int minHeight, int maxWidth, int maxHeight, bool coupled)
        {
            if (coupled)
                return !((width < minWidth && height < minHeight) || (width > maxWidth && height > maxHeight));
            return width >= minWidth && height >= minHeight && width <= maxWidth && height <= maxHeight;
        }

        internal sealed class Blob
        {
            public int Id;
            public Rectangle Rect;
            public int Area;
        }

        /// <summary>
        /// Labels the non-zero pixels (8-connected). labels holds, per pixel, 0 for background or
        /// the blob id (1-based).
        /// </summary>
        internal static List<Blob> Label(ImageData image, out int[] labels)
        {
            return Label(image.Width, image.Height, i => IsObject(image, i), true, out labels);
        }

        internal static List<Blob> Label(int width, int height, Func<int, bool> member, bool eightConnected, out int[] labels)
        {
            labels = new int[width * height];
            var blobs = new List<Blob>();
            var stack = new Stack<int>();
            for (var start = 0; start < labels.Length; start++)
            {
                if (labels[start] != 0 || !member(start))
                    continue;
                var blob = new Blob { Id = blobs.Count + 1 };
                int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
                labels[start] = blob.Id;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    var p = stack.Pop();
                    int x = p % width, y = p / width;
                    blob.Area++;
                    minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                    for (var dy = -1; dy <= 1; dy++)
                        for (var dx = -1; dx <= 1; dx++)
                        {
                            if ((dx == 0 && dy == 0) || (!eightConnected && dx != 0 && dy != 0))
                                continue;
                            int nx = x + dx, ny = y + dy;
                            if (nx < 0 || ny < 0 || nx >= width || ny >= height)
                                continue;
                            var n = ny * width + nx;
                            if (labels[n] == 0 && member(n))
                            {
                                labels[n] = blob.Id;
                                stack.Push(n);
                            }
                        }
                }
                blob.Rect = new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
                blobs.Add(blob);
            }
            return blobs;
        }

        private static bool IsObject(ImageData image, int index)
        {
            var p = index * image.Channels;
            for (var c = 0; c < Math.Min(3, image.Channels); c++)
                if (image.Pixels[p + c] > 0)
                    return true;
            return false;
        }
    }
}
