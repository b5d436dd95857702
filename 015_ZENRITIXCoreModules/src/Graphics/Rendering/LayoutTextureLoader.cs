using System.Collections.Concurrent;
using System.IO;
using ZENRITIX.Data.EF;
using ZENRITIX.Framework.Graphics;
using SharpDX.Direct3D11;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    /// <summary>
    /// Describes a pending layout texture load job.
    /// </summary>
    public class LayoutTextureLoaderJob
    {
        /// <summary>
        /// Path of the file to load.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// ScanLayoutInfo of the scan to load.
        /// </summary>
        public ScanLayoutInfo ScanLayoutInfo { get; set; }
        /// <summary>
        /// Raw texture data.
        /// </summary>
        public byte[] TextureData { get; set; }
        
        /// <summary>
        /// Whether texture data is missing.
        /// </summary>
        public bool DataMissing { get; set; }
    }

    /// <summary>
    /// Utility to load layout textures.
    /// </summary>
    public class LayoutTextureLoader
    {
        GraphicsDevice graphicsDevice;

        public LayoutTextureLoader(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        Core.Services.IFileManagerService fileManagerService;
    }

}
