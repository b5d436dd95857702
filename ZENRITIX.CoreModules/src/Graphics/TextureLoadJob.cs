/*
 * Groups the values for one texture load: a path, a ScanLayoutInfo, a layer name and a Mip level
 * that defaults to 0, along with a resulting Texture2D, raw bytes, data dimensions and a
 * DataMissing flag.
 */
using ZENRITIX.Data.EF;
using SharpDX.Toolkit.Graphics;

namespace ZENRITIX.CoreModules.Graphics
{
    public class TextureLoadJob
    {
        public string Path { get; set; }

        public ScanLayoutInfo ScanLayoutInfo { get; set; }

        public string Layer { get; set; }

        public int Mip { get; set; } = 0;

        public Texture2D ResultTexture { get; set; }

        public byte[] TextureData { get; set; }

        public int DataWidth {get;set;}
        public int DataHeight { get; set; }
        public bool DataMissing { get; set; }
    }
}
