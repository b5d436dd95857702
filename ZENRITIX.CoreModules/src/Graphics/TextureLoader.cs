/*
 * Loads scan textures from per-file archives on disk, either directly with a path-keyed
 * TextureCache or through a background worker thread. Async requests are queued under a lock, and
 * the worker reads each file and moves the job to a completed queue, publishing an event while
 * more work is pending. The worker builds the GPU texture itself unless concurrent resource
 * creation is disabled. In that case ProcessCompletedQueue, which the render-side caller must call
 * repeatedly, builds it. That method also copies each result onto its ScanLayoutInfo and caches
 * it. The direct load methods bypass both queues.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services.Importers;
using ZENRITIX.Data.EF;
using Milabex.Graphics.DirectX;
using Milabex.WPF.Controls;
using Milabex.WPF.Services;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;

namespace ZENRITIX.CoreModules.Graphics
{
    public class TextureLoader
    {
        /// <summary>
        /// The worker dequeues at most this many jobs per pass, then sleeps 1 ms before the next
        /// pass, so a long queue still yields regularly.
        /// </summary>
        private const int NUM_JOBS_PER_PROCESS_BATCH = 20;

        /// <summary>
        /// Static list of every worker thread started by any instance, so Shutdown can abort them
        /// all at once.
        /// </summary>
        private static List<Thread> Threads = new List<Thread>();

        GraphicsDevice graphicsDevice;
        ZipWriter zipWriter;
        private IFileManagerService fileManager;

        private Thread processThread;
        bool running = false;

        /// <summary>
        /// Filled by AsyncLoadFromZENRITIX and drained by the worker; every enqueue and dequeue
        /// happens under pendingQueueLock.
        /// </summary>
        Queue<TextureLoadJob> pendingQueue = new Queue<TextureLoadJob>();
        private readonly object pendingQueueLock = new object();
        /// <summary>
        /// Filled by the worker and drained by ProcessCompletedQueue, both under
        /// completedQueueLock.
        /// </summary>
        Queue<TextureLoadJob> completedQueue = new Queue<TextureLoadJob>();
        private readonly object completedQueueLock = new object();
        /// <summary>
        /// Reused buffer that holds the jobs drained by one ProcessCompletedQueue call; it is
        /// cleared at the start of each call.
        /// </summary>
        List<TextureLoadJob> completedJobs = new List<TextureLoadJob>();

        TextureLoaderJobsWaitingEvent jobsWaitingEvent;

        Random r = new Random();

        /// <summary>
        /// With async false no worker is started here, so jobs queued by AsyncLoadFromZENRITIX stay
        /// pending.
        /// </summary>
        public TextureLoader(GraphicsDevice graphicsDevice, ContentManager contentManager, bool async = true)
        {
            this.graphicsDevice = graphicsDevice;
            this.zipWriter = new ZipWriter(this.graphicsDevice);
            this.fileManager = ServiceManager.GetService<IFileManagerService>();

            this.jobsWaitingEvent = ServiceManager.GetService<IEventAggregator>().GetEvent<TextureLoaderJobsWaitingEvent>();

            if (async)
                StartJobProcessor();
        }

        public int LoadQueueCount => pendingQueue.Count;

        /// <summary>
        /// Clears the flag and then joins, so it returns only after the worker finishes its current
        /// batch and sleep; with no worker it returns at once.
        /// </summary>
        public void Stop()
        {
            running = false;

            if (processThread != null)
                processThread.Join();
        }

        private void StartJobProcessor()
        {
            processThread = new Thread(JobProcessor)
            {
                IsBackground = true,
                Name = String.Format("TextureLoader.JobProcessor")
            };

            Threads.Add(processThread);
            running = true;
            processThread.Start();
        }

        /// <summary>
        /// Aborts every thread ever added to the static list, across all instances.
        /// </summary>
        public static void Shutdown()
        {
            foreach (Thread thread in Threads)
                thread.Abort();
        }

        public void ClearPendingJobs()
        {
        }

        private void JobProcessor()
        {
            TextureLoadJob job = null;

            while (running)
            {
                bool jobsAvailable = true;
                int count = 0;

                // A pass ends when the queue is empty or 20 jobs have been processed, whichever
                // comes first.
                while (jobsAvailable && count < NUM_JOBS_PER_PROCESS_BATCH)
                {
                    // Only the dequeue is held under the lock; ProcessJob runs outside it, so
                    // callers can keep enqueuing while a file is being read.
                    lock (pendingQueueLock)
                    {
                        if (pendingQueue.Count > 0)
                        {
                            job = pendingQueue.Dequeue();
                        }
                        else
                        {
                            job = null;
                            jobsAvailable = false;
                        }
                    }

                    if (job != null)
                    {
                        ProcessJob(job);
                        ++count;
                    }
                }

                // if the job processor doesn't sleep then ui thread operations are VERY laggy.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Runs on the worker thread. The job always reaches the completed queue, even when its
        /// file is missing, so its layout info is updated either way.
        /// </summary>
        private void ProcessJob(TextureLoadJob job)
        {
            if (File.Exists(job.Path))
            {
                zipWriter.ReadData(job);

                // When concurrent resources are allowed, the texture is created here on the
                // worker; otherwise creation is deferred to ProcessCompletedQueue.
                if (!ToolkitGraphicsDeviceService.DISABLE_CONCURRENT_RESOURCES)
                {
                    // CSCAN data becomes a single-channel 32-bit float texture, and everything
                    // else becomes 8-bit RGBA. Both formats use 4 bytes per pixel, so a 256x256
                    // job needs 262,144 bytes of TextureData.
                    if (job.ScanLayoutInfo.SourceType == "CSCAN")
                    {
                        job.ResultTexture = Texture2D.New<byte>(graphicsDevice, job.DataWidth, job.DataHeight,
                        PixelFormat.R32.Float,
                        job.TextureData, TextureFlags.ShaderResource, ResourceUsage.Immutable);
                    }
                    else
                    {
                        job.ResultTexture = Texture2D.New<byte>(graphicsDevice, job.DataWidth, job.DataHeight,
                        PixelFormat.R8G8B8A8.UNorm,
                        job.TextureData, TextureFlags.ShaderResource, ResourceUsage.Immutable);
                    }
                }

                job.DataMissing = false;
            }
            else
            {
                // A missing file yields a null texture and DataMissing true, which
                // ProcessCompletedQueue copies onto the layout info.
                job.ResultTexture = null;
                job.DataMissing = true;
            }

            lock (completedQueueLock)
            {
                completedQueue.Enqueue(job);
            }

            // Checked after every job, so listeners hear about waiting work while the queue is
            // still non-empty.
            NotifyWaitingJobs();
        }

        public int ProcessCompletedQueue()
        {
            completedJobs.Clear();

            // if we are in concurrent resource creation mode then we must create loaded resources on the render loop
            lock (completedQueueLock)
            {
                // Moves all completed jobs out under the lock in one step, so texture creation and
                // cache updates below run without holding it.
                while (completedQueue.Count > 0)
                {
                    completedJobs.Add(completedQueue.Dequeue());
                }
            }

            // this must happen on the primary thread because the texture resource is used for directx commands
            foreach (TextureLoadJob job in completedJobs)
            {
                // Records the layer and mip actually loaded by this job, which may differ from the
                // layout info's PendingLayer/PendingMip if a newer request was queued meanwhile.
                job.ScanLayoutInfo.DataMissing = job.DataMissing;
                job.ScanLayoutInfo.TextureLayer = job.Layer;
                job.ScanLayoutInfo.TextureDetailLevel = job.Mip;

                if (!job.DataMissing)
                {
                    if (ToolkitGraphicsDeviceService.DISABLE_CONCURRENT_RESOURCES)
                    {
                        // Deferred creation happens under the render lock so it cannot overlap
                        // DirectX work done while that lock is held.
                        lock (ToolkitWriteableBitmapHost.RenderLock)
                        {
                            if (job.ScanLayoutInfo.SourceType == "CSCAN")
                            {
                                job.ResultTexture = Texture2D.New<byte>(graphicsDevice, job.DataWidth, job.DataHeight,
                                PixelFormat.R32.Float,
                                job.TextureData, TextureFlags.ShaderResource, ResourceUsage.Immutable);
                            }
                            else
                            {
                                job.ResultTexture = Texture2D.New<byte>(graphicsDevice, job.DataWidth, job.DataHeight,
                                PixelFormat.R8G8B8A8.UNorm,
                                job.TextureData, TextureFlags.ShaderResource, ResourceUsage.Immutable);
                            }
                        }
                    }

                    job.ScanLayoutInfo.Texture = job.ResultTexture;

                    // Caching by path lets later async or direct requests for the same file skip
                    // loading.
                    TextureCache.Add(job.Path, job.ScanLayoutInfo.Texture);
                }
                else
                {
                    job.ScanLayoutInfo.Texture = null;
                }
            }

            // Counts every job handled in this call, including ones whose data was missing; 0
            // means nothing completed since the last call.
            return completedJobs.Count;
        }

        /// <summary>
        /// The pending count is read under the lock, but the event is published after the lock is
        /// released.
        /// </summary>
        private void NotifyWaitingJobs()
        {
            bool have_jobs = false;

            // if we've got any pending jobs we want to post an event
            lock (pendingQueueLock)
            {
                if (pendingQueue.Count > 0)
                    have_jobs = true;
            }

            if (have_jobs)
                jobsWaitingEvent.Publish(EventArgs.Empty);
        }

        public void AsyncLoadFromZENRITIX(
            ScanLayoutInfo layoutInfo,
            int inspectionId,
            string layerName, int mipLevel)
        {
            // Path form is scansPath\FileId_layer_mip.zenritix, e.g. FileId 7, layer "Amp", mip 2
            // gives "...\7_Amp_2.zenritix".
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
layoutInfo.FileId,
layerName,
mipLevel);

            // On a cache hit the texture is applied immediately, and the pending values are set to
            // match, so a repeat request for the same layer and mip queues nothing.
            if (TextureCache.ContainsKey(path))
            {
                layoutInfo.Texture = TextureCache.Get(path);
                layoutInfo.TextureLayer = layerName;
                layoutInfo.TextureDetailLevel = mipLevel;
                layoutInfo.PendingLayer = layerName;
                layoutInfo.PendingMip = mipLevel;
                layoutInfo.DataMissing = false;
            }
            else
            {
                // Queues a job only when the request differs from what is pending. CSCAN compares
                // layer and mip, IMAGE compares only mip, and other source types are never queued.
                // E.g. CSCAN pending ("Amp",2): request ("Amp",2) does nothing, but ("Amp",1)
                // queues a job.
                if ((layoutInfo.SourceType == "CSCAN" && (layoutInfo.PendingLayer != layerName || layoutInfo.PendingMip != mipLevel))
                ||
                (layoutInfo.SourceType == "IMAGE" && (layoutInfo.PendingMip != mipLevel)))
                {
                    // Pending values are set before enqueueing, so repeated calls before the job
                    // completes do not queue duplicates.
                    layoutInfo.PendingLayer = layerName;
                    layoutInfo.PendingMip = mipLevel;

                    TextureLoadJob job = new TextureLoadJob
                    {
                        Path = path,
                        ScanLayoutInfo = layoutInfo,
                        Layer = layerName,
                        Mip = mipLevel
                    };

                    lock (pendingQueueLock)
                    {
                        pendingQueue.Enqueue(job);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same path form from the scan and delegates to the cached path-based load.
        /// </summary>
        public Texture2D LoadFromZENRITIX(Scan scan, string layerName, int mipLevel, bool forceNoCache = false)
        {
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(scan.InspectionId),
scan.FileId,
layerName,
mipLevel);

            return this.LoadFromZENRITIX(path, forceNoCache);
        }

        public Texture2D LoadFromZENRITIX(
            ScanLayoutInfo layoutInfo,
            int inspectionId,
            string layerName, int mipLevel, bool forceNoCache = false)
        {
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
layoutInfo.FileId,
layerName,
mipLevel);

            return this.LoadFromZENRITIX(path, forceNoCache);
        }

        /// <summary>
        /// Uses the layer's GateName as the layer segment of the path.
        /// </summary>
        public Texture2D LoadFromZENRITIX(ScanLayer layer, int inspectionId, int mipLevel)
        {
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
layer.ScanFileId,
layer.GateName,
mipLevel);

            return LoadFromZENRITIX(path);
        }

        public Texture2D LoadImageFromZENRITIX(ScanLayer layer, int inspectionId, int mipLevel)
        {
            string layerName = layer.GateName;

            // An "Image" gate maps to an empty layer segment, giving e.g. "7__0.zenritix".
            if (layerName == "Image")
            {
                layerName = "";
            }

            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
layer.ScanFileId,
layerName,
mipLevel);

            return this.LoadImageFromZENRITIX(path);
        }

        public Texture2D NonAsyncLoadImageFromZENRITIX(ScanLayoutInfo layoutInfo, int inspectionId, int mipLevel = 0)
        {
            // string.Format writes null as an empty string, so the path has an empty layer
            // segment, e.g. "7__0.zenritix"; the read bypasses the cache entirely.
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
layoutInfo.FileId,
null,
mipLevel);

            return zipWriter.ReadImage(path);
        }

        public Texture2D NonAsyncLoadImageFromZENRITIX(Scan scan, int inspectionId, int mipLevel)
        {
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
scan.FileId,
null,
mipLevel);

            return zipWriter.ReadImage(path);
        }

        public Texture2D NonAsyncLoadLayerImageFromZENRITIX(ScanLayoutInfo layoutInfo, int inspectionId, string layerName, int mipLevel)
        {
            // Reads directly with no cache lookup or store, so each call performs a fresh read.
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
layoutInfo.FileId,
layerName,
mipLevel);

            return zipWriter.ReadImage(path);
        }

        public Texture2D NonAsyncLoadLayerImageFromZENRITIX(Scan scan, int inspectionId, string layerName, int mipLevel)
        {
            string path = string.Format(@"{0}\{1}_{2}_{3}.zenritix",
fileManager.GetScansPath(inspectionId),
scan.FileId,
layerName,
mipLevel);

            return zipWriter.ReadImage(path);
        }

        /// <summary>
        /// forceNoCache skips both the lookup and the store. This shares TextureCache with
        /// LoadFromZENRITIX(string), so a path cached by one method is returned by the other.
        /// </summary>
        public Texture2D LoadImageFromZENRITIX(string path, bool forceNoCache = false)
        {
            if (!forceNoCache && TextureCache.ContainsKey(path))
            {
                return TextureCache.Get(path);
            }
            else
            {
                Texture2D r = zipWriter.ReadImage(path);

                if (!forceNoCache)
                {
                    TextureCache.Add(path, r);
                }

                return r;
            }
        }

        /// <summary>
        /// Same cache logic as LoadImageFromZENRITIX, but the texture comes from zipWriter.Read
        /// rather than ReadImage.
        /// </summary>
        public Texture2D LoadFromZENRITIX(string path, bool forceNoCache = false)
        {
            if (!forceNoCache && TextureCache.ContainsKey(path))
            {
                return TextureCache.Get(path);
            }
            else
            {
                Texture2D r = zipWriter.Read(path);

                if (!forceNoCache)
                {
                    TextureCache.Add(path, r);
                }

                return r;
            }
        }
    }
}
