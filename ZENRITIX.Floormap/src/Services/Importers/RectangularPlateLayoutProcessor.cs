using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZENRITIX.Floormap.Services.Importers
{
    // Reads a tank layout and calculates the position needed to place the plates where they are on the plate.
    // This is needed because .fm2 files can include rows that hang over below or above and layout cannot be calculated without knowing the width and height of plates.
    public static class RectangularPlateLayoutProcessor
    {
        public static void Process(MilaBex.FileFormats.FMTank.Tank tank)
        {
            var rectangularPlates = GetRectangularPlates(tank);

            double rowOffset = 0;
            for (int n = 0; n < rectangularPlates.Keys.Count; n++)
            {
                var plates = rectangularPlates[n + 1];
                double rowHeight;
                double rowWidth;

                StackHorizontal(plates, out rowHeight, out rowWidth);
                OffsetRowHorizontal(plates, -rowWidth / 2);

                rowOffset -= rowHeight;
                SetRowPosition(plates, rowOffset);
            }

            foreach (var plates in rectangularPlates.Values)
            {
                OffsetRowPosition(plates, rowOffset / 2);
            }

            if (rectangularPlates.Keys.Count > 2)
                ApplyTetris(rectangularPlates);
        }

        // 'Tetris', for lack of a better term, is the process of taking the .fm2 layout and making rows that sit on top of each other
        // have the layout fit together - the plates fall from the center, while being horizontally adjusted, until a plate comes into contact with
        // another on the row below/above.
        private static void ApplyTetris(Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>> rectangularPlates)
        {
            int rowCount = rectangularPlates.Keys.Count;

            // Calculate middle rows.  There may be 1 or 2 middle rows depending on whether the row count is even or odd.
            // The resulting layout is always even on the top and bottom sides (as long as the plates wall heights are correct ).
            int halfCount = rowCount / 2;

            // Starting at half count and end at 1
            for (int n = halfCount; n > 0; n--)
            {
                // Start at half count go down to 1
                FallDownwards(n, halfCount, rectangularPlates);

                // Start with top row and go up to half count
                FallUpwards(rowCount + 1 - n, halfCount, rectangularPlates);
            }
        }

        private static void FallUpwards(int startRow, int halfCount, Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>> rectangularPlates)
        {
            foreach (var plate in rectangularPlates[startRow])
            {
                for (int r = startRow; r >= halfCount && r > 1; r--)
                {
                    var orientedSize = GetOrientedSize(plate);

                    double targetY = GetBottomSurface(rectangularPlates[r - 1], plate.Position.X, plate.Position.X + orientedSize.Width);
                    if (targetY != double.MaxValue)
                    {
                        if (!(plate.Position.Y + orientedSize.Height < targetY))
                            break;

                        plate.Position = new PointF(plate.Position.X, (float)(targetY - orientedSize.Height));
                        break;
                    }
                }
            }
        }

        private static void FallDownwards(int startRow, int halfCount, Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>> rectangularPlates)
        {
            foreach (var plate in rectangularPlates[startRow])
            {
                for (int r = startRow; r <= halfCount; r++)
                {
                    var orientedSize = GetOrientedSize(plate);

                    double targetY = GetTopSurface(rectangularPlates[r + 1], plate.Position.X, plate.Position.X + orientedSize.Width);
                    if (targetY != double.MinValue)
                    {
                        if (!(plate.Position.Y > targetY))
                            break;

                        plate.Position = new PointF(plate.Position.X, (float)targetY);
                        break;
                    }
                }
            }
        }

        // Returns the highest surface of a set of plates within the start and end X position - the width of a plate.
        private static double GetTopSurface(List<MilaBex.FileFormats.FMTank.RectangularPlate> plates, double startX, double endX)
        {
            double result = double.MinValue;

            foreach (var plate in plates)
            {
                var orientedSize = GetOrientedSize(plate);

                double plateStart = plate.Position.X;
                double plateEnd = plate.Position.X + orientedSize.Width;

                if ((plateStart >= startX && plateStart <= endX)
                    || (plateEnd >= startX && plateEnd <= endX)
                    || (plateStart <= startX && plateEnd >= endX))
                {
                    if (plate.Position.Y + orientedSize.Height > result)
                    {
                        result = plate.Position.Y + orientedSize.Height;
                    }
                }
            }

            return result;
        }

        // Returns the lowest surface of a set of plates within the start and end X position - the width of a plate.
        private static double GetBottomSurface(List<MilaBex.FileFormats.FMTank.RectangularPlate> plates, double startX, double endX)
        {
            double result = double.MaxValue;

            foreach (var plate in plates)
            {
                var orientedSize = GetOrientedSize(plate);

                double plateStart = plate.Position.X;
                double plateEnd = plate.Position.X + orientedSize.Width;

                if ((plateStart >= startX && plateStart <= endX)
                    || (plateEnd >= startX && plateEnd <= endX)
                    || (plateStart <= startX && plateEnd >= endX))
                {
                    if (plate.Position.Y < result)
                    {
                        result = plate.Position.Y;
                    }
                }
            }

            return result;
        }

        private static void SetRowPosition(List<MilaBex.FileFormats.FMTank.RectangularPlate> plates, double rowPosition)
        {
            foreach (var plate in plates)
            {
                plate.Position = new PointF(plate.Position.X, (float)rowPosition);
            }
        }

        private static void OffsetRowPosition(List<MilaBex.FileFormats.FMTank.RectangularPlate> plates, double offset)
        {
            foreach (var plate in plates)
            {
                plate.Position = new PointF(plate.Position.X, plate.Position.Y - (float)offset);
            }
        }

        private static Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>> GetRectangularPlates(MilaBex.FileFormats.FMTank.Tank tank)
        {
            Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>> rectangularPlates = new Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>>();
            foreach (var plate in tank.Plates)
            {
                MilaBex.FileFormats.FMTank.RectangularPlate rectangularPlate = plate as MilaBex.FileFormats.FMTank.RectangularPlate;
                if (rectangularPlate != null)
                {
                    if (!rectangularPlates.ContainsKey(rectangularPlate.Row))
                    {
                        rectangularPlates.Add(rectangularPlate.Row, new List<MilaBex.FileFormats.FMTank.RectangularPlate>());
                    }
                    rectangularPlates[rectangularPlate.Row].Add(rectangularPlate);
                }
            }

            Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>> result = new Dictionary<int, List<MilaBex.FileFormats.FMTank.RectangularPlate>>();
            foreach (var rowId in rectangularPlates.Keys)
            {
                result[rowId] = rectangularPlates[rowId].OrderBy(p => p.PlateNum).ToList();
            }

            return result;
        }

        private static void StackHorizontal(List<MilaBex.FileFormats.FMTank.RectangularPlate> plates, out double rowHeight, out double rowWidth)
        {
            double xPos = 0;
            double maxHeight = 0;

            foreach (var plate in plates)
            {
                plate.Position = new PointF((float)xPos, 0);
                var size = GetOrientedSize(plate);
                xPos += size.Width;
                if (size.Height > maxHeight) maxHeight = size.Height;
            }

            rowHeight = maxHeight;
            rowWidth = xPos;
        }

        private static void OffsetRowHorizontal(List<MilaBex.FileFormats.FMTank.RectangularPlate> plates, double offset)
        {
            foreach (var plate in plates)
            {
                plate.Position = new PointF(plate.Position.X + (float)offset, plate.Position.Y);
            }
        }

        // Returns the plate size base on the plate orientation.
        // Plates are created measure from the Top left corner, which in theory should always be horizontal.
        // The A dimension height of a plate is reported, meanwhile if the plate is rotated the visible height should be the B dimension height.
        private static SizeF GetOrientedSize(MilaBex.FileFormats.FMTank.RectangularPlate plate)
        {
            float aDimension = (float)Math.Max(plate.size.Width, plate.size.Height);
            float bDimension = (float)Math.Min(plate.size.Width, plate.size.Height);

            switch (plate.Orientation)
            {
                case MilaBex.FileFormats.FMTank.Plate.PlateOrientation.Horizontal: return new SizeF(aDimension, bDimension);
                case MilaBex.FileFormats.FMTank.Plate.PlateOrientation.Vertical: return new SizeF(bDimension, aDimension);
                default: throw new Exception("Shouldn't be here");
            }
        }
    }
}
