/*
 * Places a tank's annular plates evenly around a circle of radius Diameter / 2. Plates are sorted
 * by PlateNum. Plate i is the point (0, radius) rotated by -i times 2π / n and gets a rotation of
 * half a step plus i steps. With four plates, each sits a quarter turn from the last and plate 0
 * has rotation π/4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Media.TextFormatting;
using MilaBex.FileFormats.FMTank;
using SharpDX;

namespace ZENRITIX.Floormap.Services.Importers
{
    public static class AnnularPlateLayoutProcessor
    {
        public static void Process(Tank tank)
        {
            IList<AnnularPlate> plates = GetAnnularPlates(tank);
            // With no annular plates the step is infinite, but the loop never runs, so nothing
            // changes.
            int numPlates = plates.Count;
            double angle = Math.PI * 2 / numPlates;
            Vector2 originVector = new Vector2(0f, (float)(tank.Diameter / 2));
            for (int i = 0; i < numPlates; i++)
            {
                Matrix transformationMatrix = Matrix.RotationZ((float)(i * -angle));
                Vector2 newVector = (Vector2)Vector2.Transform(originVector, transformationMatrix);
                plates[i].Position = new PointF(newVector.X, newVector.Y);
                plates[i].Rotation = (float)(angle / 2 + (float)i * angle);
            }
        }

        private static IList<AnnularPlate> GetAnnularPlates(Tank tank)
        {
            List<AnnularPlate> plates = new List<AnnularPlate>();
            foreach (Plate plate in tank.Plates)
            {
                if (plate is AnnularPlate)
                {
                    plates.Add(plate as AnnularPlate);
                }
            }
            // OrderBy is stable, so plates sharing a PlateNum keep their order from tank.Plates.
            return plates.OrderBy(a => a.PlateNum).ToList();
        }
    }
}
