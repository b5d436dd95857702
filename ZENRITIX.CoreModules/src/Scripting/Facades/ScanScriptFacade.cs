using ZENRITIX.Core.Scripting;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using SharpDX.Toolkit.Graphics;
using Milabex.WPF.Services;
using System;
using System.Windows;
using System.Windows.Threading;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    /// <summary>
    /// Facade for the Scan entity
    /// </summary>
    public class ScanScriptFacade : IScanScriptFacade
    {
        private LayoutManager layoutManager;
        private Scan scan;

        /// <summary>
        /// Gets or sets the layout info for this scan.
        /// </summary>
        internal ScanLayoutInfo ScanLayoutInfo { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanScriptFacade"/> class.
        /// </summary>
        public ScanScriptFacade(LayoutManager layoutManager, Scan scan)
        {
            this.layoutManager = layoutManager;
            this.scan = scan;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanScriptFacade"/> class.
        /// </summary>
        public ScanScriptFacade(LayoutManager layoutManager, Scan scan, ScanLayoutInfo scanLayoutInfo)
            : this(layoutManager, scan)
        {
            ScanLayoutInfo = scanLayoutInfo;
        }

        /// <summary>
        /// Gets the scan represented by this script facade.
        /// </summary>
        internal Scan Scan
        {
            get { return scan; }
        }

        /// <summary>
        /// Gets or sets the name of the scan.
        /// </summary>
        public string Name
        {
            get
            {
                return scan.Name;
            }
            set
            {
                scan.Name = value;
                UpdateScan();
            }
        }

        /// <summary>
        /// Updates the scan in the database using the Scan controller.
        /// </summary>
        private void UpdateScan()
        {
            using (ScanController controller = new ScanController())
            {
                controller.UpdateScan(this.scan);
            }
        }

        /// <summary>
        /// Sets the scan data for the given gate.
        /// </summary>
        /// <param name="scanGroupLayerScriptFacade">The scan group layer script facade representing the gate.</param>
        /// <param name="data">The float[] of data representing the gate.</param>
        public void SetData(IScanGroupLayerScriptFacade scanGroupLayerScriptFacade, float[] data)
        {
            try
            {
                using (ScanController scanController = new ScanController())
                {
                    ScanLayer scanLayer = new ScanLayer()
                    {
                        GateName = scanGroupLayerScriptFacade.Name,
                        GateType = 0,
                        LayerNumber = 1,
                        ScanFileId = this.scan.FileId,
                        ScanId = this.scan.Id
                    };

                    scanController.AddScanLayer(scanLayer);

                    Texture2DBase baseLayer = Texture2D.New(layoutManager.Renderer.GraphicsDevice, (int)this.scan.DataWidth, (int)this.scan.DataHeight, PixelFormat.R32.Float, TextureFlags.ShaderResource, usage: SharpDX.Direct3D11.ResourceUsage.Default);
                    try
                    {
                    baseLayer.SetData<float>(data);
                    this.WriteTextureDataToFile(layoutManager.Renderer.ZipWriter, this.scan, scanLayer.GateName, 0, baseLayer);

                    //Don't generate mips for the thumbnail size
                    for (int mipLevel = 1; mipLevel <= 3; mipLevel++)
                    {
                        Texture2DBase newMip = this.layoutManager.Renderer.MipRenderer.GenerateDataMip(baseLayer, 0);

                        if (baseLayer != null)
                            baseLayer.Dispose();

                        baseLayer = newMip;

                        this.WriteTextureDataToFile(layoutManager.Renderer.ZipWriter, this.scan, scanLayer.GateName, mipLevel, newMip);
                    }
                    }
                    finally
                    {
                        if (baseLayer != null)
                            baseLayer.Dispose();
                    }
                }

            }
            catch (Exception e)
            {
                throw e;
            }

        }

        private void WriteTextureDataToFile(ZipWriter writer, Scan scan, string layerName, int mipLevel, Texture2DBase texture)
        {
            IFileManagerService fileManagerService = ServiceManager.GetService<IFileManagerService>();

            //Generate the data file path
            string destination = fileManagerService.GetScanPath(scan, layerName, mipLevel);
            writer.Write(texture, destination);
        }

        /// <summary>
        /// Gets or sets the position of the scan within Illusion.
        /// </summary>
        public Point Position
        {
            get
            {
                return this.ScanLayoutInfo.Position;
            }
            set
            {
                using (LayoutController controller = new LayoutController())
                {
                    this.ScanLayoutInfo.Position = value;

                    controller.UpdateScanLayoutInfo(this.ScanLayoutInfo);

                    this.ForceDraw();
                }
            }

        }

        /// <summary>
        /// Gets or sets the rotation of the scan within Illusion.
        /// </summary>
        public double Rotation
        {
            get
            {
                return this.ScanLayoutInfo.Rotation;
            }
            set
            {
                using (LayoutController controller = new LayoutController())
                {
                    this.ScanLayoutInfo.Rotation = value;

                    controller.UpdateScanLayoutInfo(this.ScanLayoutInfo);

                    this.ForceDraw();
                }
            }
        }

        /// <summary>
        /// Gets the bounds of the scan within Illusion.
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return layoutManager.Renderer.ScanManager.GetScanLayoutInfoByScanID(this.scan.Id).WorldBounds;
            }
        }

        /// <summary>
        /// Gets the size of the scan within Illusion.
        /// </summary>
        public Size Size
        {
            get
            {
                return layoutManager.Renderer.ScanManager.GetScanLayoutInfoByScanID(this.scan.Id).Bounds.Size;
            }
        }

        /// <summary>
        /// Gets the data size of the scan in the database.
        /// </summary>
        public Size DataSize
        {
            get { return new Size(this.scan.DataWidth, this.scan.DataHeight); }
        }

        /// <summary>
        /// Forces a layout manager draw.
        /// </summary>
        private void ForceDraw()
        {
            ServiceManager.GetService<Dispatcher>().Invoke(() =>
            {
                this.layoutManager.ForceDraw();
            });
        }
    }
}
