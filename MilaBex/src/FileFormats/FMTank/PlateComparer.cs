/*
 * Orders plates for sorting: annular plates come before rectangular ones, annular plates are
 * ordered by PlateNum, and rectangular plates by Row then PlateNum.
 */
using System.Collections.Generic;

namespace MilaBex.FileFormats.FMTank
{
    public class PlateComparer : IComparer<Plate>
    {
        public int Compare(Plate a, Plate b)
        {
            // AnnularPlate -> RectangularPlate
            if (a is AnnularPlate && b is RectangularPlate)
            {
                return -1;
            }
            // AnnularPlate -> AnnularPlate
            else if (a is AnnularPlate && b is AnnularPlate)
            {
                var aa = a as AnnularPlate;
                var ab = b as AnnularPlate;

                if (aa.PlateNum > ab.PlateNum)
                {
                    return 1;
                }
                else if (aa.PlateNum < ab.PlateNum)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            // RectangularPlate -> RectangularPlate by Row then PlateNum
            else if (a is RectangularPlate && b is RectangularPlate)
            {
                var ra = a as RectangularPlate;
                var rb = b as RectangularPlate;

                // Row is compared first, so Row 1 plate 5 sorts before Row 2 plate 1.
                if (ra.Row > rb.Row)
                {
                    return 1;
                }
                else if (ra.Row < rb.Row)
                {
                    return -1;
                }
                else if (ra.Row == rb.Row)
                {
                    if (ra.PlateNum > rb.PlateNum)
                    {
                        return 1;
                    }
                    else if (ra.PlateNum < rb.PlateNum)
                    {
                        return -1;
                    }
                }
                // Reached only when both Row and PlateNum are equal.
                return 0;

            }
            // RectangularPlate -> AnnularPlate
            else if (a is RectangularPlate && b is AnnularPlate)
            {
                return 1;
            }
            // Reached when either argument is null or of another Plate subtype; SketchPlate counts
            // as rectangular because it derives from RectangularPlate.
            return 0;
        }
    }
}
