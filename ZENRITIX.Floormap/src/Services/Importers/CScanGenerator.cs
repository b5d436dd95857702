/*
 * Keeps the graphics device passed to its constructor; GetTextureData ignores its arguments and
 * the device and returns null.
 */
using static FloormapVS.DataStruct;
using SharpDX.Toolkit.Graphics;

namespace ZENRITIX.Floormap.Services.Importers
{
    public class CScanGenerator
    {
        private GraphicsDevice graphicsDevice;
        public CScanGenerator(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        public byte[] GetTextureData(Defect[] defects, int start, int finish, int trackDataWidth)
        {
            return null;
        }
    }
}
