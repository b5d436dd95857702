/*
 * Fills a layout with a grid of rectangular plates: ten courses of thirty plates, each course
 * sitting above a thin red strip. Odd courses are shifted by half a plate width.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Generators
{
    using ZENRITIX.CoreModules.Graphics.Shapes;
    using ZENRITIX.CoreModules.Graphics.Shapes.Items;
    using System.Windows;

    public class TankShellGenerator : BaseLayoutGenerator
    {
        private const double PLATE_HEIGHT = 2000d;
        private const double PLATE_WIDTH = 5000d;

        /// <summary>
        /// The offset to shift plates to interleave them.
        /// </summary>
        private const double ALTERNATING_COURSE_OFFSET = 2500d;

        private const int COURSE_COUNT = 10;
        private const int PLATE_COUNT = 30;

        /// <summary>
        /// The thickness of the weld.
        /// </summary>
        private const int WELD_THICKNESS = 50;

        public TankShellGenerator()
        {

        }

        public override void Execute(LayoutManager layoutManager)
        {
            for (int i = 0; i < COURSE_COUNT; i++)
            {
                // Even courses start at x 0 and odd courses at x 2500, which is half a plate
                // width.
                double offset = (i % 2) * ALTERNATING_COURSE_OFFSET;

                var weldShape = new RectangleGeometryShape(layoutManager);

                // The strip spans y from i*2050-50 to i*2050, directly under course i. For i = 0
                // that is y -50 to 0, and every strip is 150000 wide.
                weldShape.BottomLeft = new Point(offset, (i * (PLATE_HEIGHT + WELD_THICKNESS)) - WELD_THICKNESS);

                weldShape.TopRight = new Point(offset + (PLATE_COUNT * PLATE_WIDTH), i * (PLATE_HEIGHT + WELD_THICKNESS));

                weldShape.FillColor = SharpDX.Color.Red;

                weldShape.StrokeWidth = 0;

                layoutManager.Renderer.AddShape(weldShape, false);

                for (int j = 0; j < PLATE_COUNT; j++)
                {
                    var plate = new RectangularPlateShape(new Data.EF.PlateInfo() { Name = string.Format("C{0}P{1}", i + 1, j + 1), RectangularPlateSizeX = PLATE_WIDTH, RectangularPlateSizeY = PLATE_HEIGHT }, layoutManager);
                    // 2050 equals PLATE_HEIGHT plus WELD_THICKNESS. For example, i = 1 and j = 2
                    // give the name C2P3 at position (12500, 2050).
                    plate.Position = new SharpDX.Vector2((float)(offset + (j * PLATE_WIDTH)), (float)(i * 2050));

                    layoutManager.Renderer.AddShape(plate, false);
                }
            }
        }
    }
}
