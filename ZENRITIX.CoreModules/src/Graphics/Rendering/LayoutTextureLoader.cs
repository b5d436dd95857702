using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.Data.EF;
using ZENRITIX.Framework.Graphics;
using SharpDX.Direct3D11;
using Milabex.WPF.Services;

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

        ConcurrentQueue<LayerJob> pendingJobs = new ConcurrentQueue<LayerJob>();
        int processing;

        /// <summary>
        /// A load job with the layer and detail level it reads.
        /// </summary>
        class LayerJob : LayoutTextureLoaderJob
        {
            public string Layer { get; set; }
            public int DetailLevel { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        /// <summary>
        /// Loads the texture of a scan's layer at a detail level now and records it on the scan.
        /// </summary>
        public ShaderResourceView LoadTexture(ScanLayoutInfo scanLayoutInfo, Inspection inspection, string layerName, int detailLevel)
        {
            var job = CreateJob(scanLayoutInfo, inspection, layerName, detailLevel);
            scanLayoutInfo.PendingLayer = layerName;
            scanLayoutInfo.PendingMip = detailLevel;
            ReadJob(job);
            return CompleteJob(job);
        }

        /// <summary>
        /// Queues the load of a scan layer's texture; the texture is set on the scan once it has been read.
        /// </summary>
        public void LoadTextureAsync(ScanLayoutInfo scanLayoutInfo, Inspection inspection, string layerName, int detailLevel)
        {
            if (scanLayoutInfo.PendingLayer == layerName && scanLayoutInfo.PendingMip == detailLevel)
                return;

            scanLayoutInfo.PendingLayer = layerName;
            scanLayoutInfo.PendingMip = detailLevel;
            pendingJobs.Enqueue(CreateJob(scanLayoutInfo, inspection, layerName, detailLevel));

            if (Interlocked.CompareExchange(ref processing, 1, 0) == 0)
                Task.Run(() => ProcessPendingJobs());
        }

        /// <summary>
        /// Drops the queued loads (the detail level changed); their scans keep the texture they have.
        /// </summary>
        public void ClearPendingJobs()
        {
            LayerJob job;
            while (pendingJobs.TryDequeue(out job))
            {
                job.ScanLayoutInfo.PendingLayer = job.ScanLayoutInfo.TextureLayer;
                job.ScanLayoutInfo.PendingMip = job.ScanLayoutInfo.TextureDetailLevel;
            }
        }

        private void ProcessPendingJobs()
        {
            do
            {
                LayerJob job;
                while (pendingJobs.TryDequeue(out job))
                {
                    ReadJob(job);
                    job.ScanLayoutInfo.DX11Texture = CompleteJob(job);
                }
                Interlocked.Exchange(ref processing, 0);
            }
            while (!pendingJobs.IsEmpty && Interlocked.CompareExchange(ref processing, 1, 0) == 0);
        }

        private LayerJob CreateJob(ScanLayoutInfo scanLayoutInfo, Inspection inspection, string layerName, int detailLevel)
        {
            if (fileManagerService == null)
                fileManagerService = ServiceManager.GetService<Core.Services.IFileManagerService>();

            return new LayerJob
            {
                Path = string.Format(@"{0}\{1}_{2}_{3}.zenritix", fileManagerService.GetScansPath(inspection.Id), scanLayoutInfo.FileId, layerName, detailLevel),
                ScanLayoutInfo = scanLayoutInfo,
                Layer = layerName,
                DetailLevel = detailLevel
            };
        }

        private void ReadJob(LayerJob job)
        {
            job.DataMissing = !File.Exists(job.Path);
            if (job.DataMissing)
                return;

            var data = new Graphics.TextureLoadJob { Path = job.Path };
            new ZipWriter(null).ReadData(data);
            job.TextureData = data.TextureData;
            job.Width = data.DataWidth;
            job.Height = data.DataHeight;
        }

        private ShaderResourceView CompleteJob(LayerJob job)
        {
            job.ScanLayoutInfo.DataMissing = job.DataMissing;
            job.ScanLayoutInfo.TextureLayer = job.Layer;
            job.ScanLayoutInfo.TextureDetailLevel = job.DetailLevel;

            return job.DataMissing ? null : graphicsDevice.CreateDataTexture(job.Width, job.Height, job.TextureData);
        }
    }

}
