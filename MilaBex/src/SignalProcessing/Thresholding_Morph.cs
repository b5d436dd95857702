/*
 * Turns a stored array into a cleaned black-and-white mask per band of 64 columns, using AForge
 * filters on the CPU path and a "Thresholding" effect on the GPU path. The CPU threshold for each
 * band comes from calibration peaks given by SetCalibrationPeaks, scaled by ThresholdAdjust.
 * Without peaks, ApplyFilter adds the input array itself under the output key, so
 * SetCalibrationPeaks must come first. Each band goes to a bitmap, is mirrored, thresholded,
 * edge-detected, closed, rid of small blobs, dilated and hole-filled, then mirrored back and
 * written into an output 256 columns wide.
 */
using System;
using System.Collections.Generic;
using MilaBex.FileFormats.FMTank;
using AForge.Imaging;
using AForge.Imaging.Filters;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using MilaBex.AForgeHelper;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace MilaBex.SignalProcessing
{
    public class Thresholding_Morph : IFilter , INeedsCalibrationFilter,IGpuFilter
    {
        private ConfigDetails _calibrationPeaks;
        private TopBottomSetting TBSettings;
        private string _inputName;
        private string _output;
        /// <summary>
        /// One factor per band, indexed by band number.
        /// </summary>
        private double[] _ThresholdAdjust;
        /// <summary>
        /// Holds the output only during the CPU ApplyFilter and is cleared after it is added.
        /// </summary>
        private double[,] data;
        public Thresholding_Morph(string filteredDataSet, string outputData, double[] ThresholdAdjust)
        {
            _inputName = filteredDataSet;
            _output = outputData;
            _ThresholdAdjust = ThresholdAdjust;
        }
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            // A missing input adds nothing, so later steps that look for the output key will not
            // find it.
            if(!previousData.ContainsKey(_inputName))
            {
                return;
            }

            if(_calibrationPeaks == null)
            {
                // The same array instance ends up under both keys; no copy is made.
                previousData.Add(_output, previousData[_inputName]);
                return;
            }


            if(_calibrationPeaks.PeaksList == null)
            {
                previousData.Add(_output, previousData[_inputName]);
                return;
            }
            // The output is fixed at 256 columns, room for four 64-column bands.
            data = new double[previousData[_inputName].GetLength(0), 256];
            int[] threshold = new int[batches];
            for(int batch =0; batch < batches; batch++)
            {
                int minAmpl = Int32.MaxValue;
                for (int UpDown = 0; UpDown < 2; UpDown++)
                {
                    // Only entries 0 and 4 of the band's peak list count, and only when they lie
                    // between 0 and 256 exclusive. If neither does, minAmpl stays Int32.MaxValue.
                    if(_calibrationPeaks.PeaksList[batch][UpDown*4] > 0 && _calibrationPeaks.PeaksList[batch][UpDown * 4] < 256)
                    {
                        minAmpl = Math.Min(minAmpl, _calibrationPeaks.PeaksList[batch][UpDown * 4]);
                    }
                    
                }
                // Example: peaks 120 and 90 with a factor of 0.8 give a threshold of 72.
                threshold[batch] = (int)(minAmpl * _ThresholdAdjust[batch]);
            }

            double[,] indata = (double[,])previousData[_inputName].Clone();
            Bitmap image = DataToImage(ref indata, 1);
           
            string filenameBefore = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss.000");
            // The loop covers every batch; batches 0 to 3 land in the output below.
            for (int batch = 0; batch < batches; batch++)
            {
                string filename = String.Format("{0}-b{1}-",filenameBefore,batch);
                image.Dispose();
                image = DataToImage(ref indata, batch);

                byte LowerLimit = 0;
                byte UpperLimit = (byte)threshold[batch];
                // The image is flipped on both axes; the same filter at the end flips it back
                // before the write.
                Mirror mirrorFilter = new Mirror(true,true);
                mirrorFilter.ApplyInPlace(image);
                // With equal R, G and B, the grayscale value equals the original byte, since the
                // weights sum to 1.
                Grayscale grayFilter = new Grayscale(0.2125, 0.7154, 0.0721);
                var grayImage = grayFilter.Apply(image);
                var thresholdFilter = new Threshold(threshold[batch]);
                thresholdFilter.ApplyInPlace(grayImage);
                var morphClean = new WatershedGrayscale();
                morphClean.NumberOfNeighbours = 4;
                var invertFilter = new Invert();
                var floodFiller = invertFilter.Apply(grayImage);
                morphClean.Apply(floodFiller).Dispose();

                // The Canny thresholds run from 0 up to the band's threshold.
                var edges = new CannyEdgeDetector(LowerLimit, UpperLimit);
                var edged = edges.Apply(grayImage);
                // Invert, threshold at 200 and invert again leaves edges white where their
                // strength is above 55 (255 - 55 = 200) and black elsewhere.
                var flipped = new Invert();
                flipped.ApplyInPlace(edged);
                var thresholded = new Threshold(200);
                var clean = thresholded.Apply(edged);
                flipped.ApplyInPlace(clean);
                var closer = new Closing();
                closer.ApplyInPlace(clean);
                
                // With coupled filtering, a blob is removed only when it is under 2 pixels in both
                // width and height, so isolated single pixels go.
                var blobCleaner = new BlobsFiltering
                {
                    CoupledSizeFiltering = true,
                    MinWidth = 2,
                    MinHeight = 2,
                };
                blobCleaner.ApplyInPlace(clean);

                var dilatate = new Dilatation();
                var dilatated = dilatate.Apply(clean);
                // Without coupling, a hole is filled when either of its dimensions is within the
                // 100-pixel limit, not only when both are.
                var filledHoles = new FillHoles
                {
                    MaxHoleHeight = 100,
                    MaxHoleWidth = 100,
                    CoupledSizeFiltering = false
                };

                var filledImage = filledHoles.Apply(dilatated);

                if (batch <= 3)
                {
                    mirrorFilter.ApplyInPlace(filledImage);
                    ImageToData(filledImage, ref data, batch);
                }

                grayImage.Dispose();
                floodFiller.Dispose();
                edged.Dispose();
                clean.Dispose();
                dilatated.Dispose();
                filledImage.Dispose();
            }
            image.Dispose();

            // The output is added under _output; an existing key makes Add throw.
            previousData.Add(_output, data);
            data = null;
            GC.Collect();
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        /// <summary>
        /// Must run before the CPU ApplyFilter for thresholding to happen at all.
        /// </summary>
        public void SetCalibrationPeaks(ConfigDetails peaks, TopBottomSetting TB)
        {
            _calibrationPeaks = peaks;
            TBSettings = TB;
        }

        /// <summary>
        /// The GPU path draws every pass of the effect's first technique into one target and stores
        /// that target under _output; no calibration threshold is passed to the effect.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            
            var source = previousDataGpu[_inputName];
            RenderTarget2D renderTarget = new RenderTarget2D(FilterSandbox.GraphicsDevice,
                source.Width,
                source.Height, false,
                SurfaceFormat.Vector4, DepthFormat.None);
            FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget);


            var thresholdEffect = FilterSandbox.ContentMgr.Load<Effect>("Thresholding");
            var vertexBuffer = new VertexBuffer(FilterSandbox.GraphicsDevice, typeof(VertexPositionTexture), 6, BufferUsage.WriteOnly);

            var vertices = new List<VertexPositionTexture>();
            vertices.AddRange(new VertexPositionTexture[]
            {
                                new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0)),
                                new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                                new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                                new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                                new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                                new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 1)) });
            vertexBuffer.SetData(vertices.ToArray());

            Vector2 textureSize = new Vector2(1f / source.Width, 1f / source.Height);
            thresholdEffect.Parameters["SourceTexture"].SetValue((Texture)source);
            thresholdEffect.Parameters["texelSize"].SetValue(textureSize);

            FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            FilterSandbox.GraphicsDevice.SetVertexBuffer(vertexBuffer);
            foreach (var pass in thresholdEffect.Techniques[0].Passes)
            {
                pass.Apply();
                FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }
            FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            vertexBuffer.Dispose();

            float[] data = new float[4 * source.Width * source.Height];
            source.GetData<float>(data);
            FilterSandbox.GraphicsDevice.SetRenderTarget(null);
            source = renderTarget;
            float[] data1 = new float[4 * source.Width * source.Height];
            source.GetData<float>(data1);
            previousDataGpu.Add(_output, source);
        }



        /// <summary>
        /// Builds a 64-pixel-wide bitmap from the band's 64 columns, one pixel row per array row.
        /// Values are clamped to 0 to 255 and truncated to a byte, then written as equal R, G and
        /// B. 64 pixels times 3 bytes is 192, a multiple of 4, so each row fills the stride exactly
        /// and the packed writes line up with bitmap rows.
        /// </summary>
        private Bitmap DataToImage(ref double[,] data,int batch)
        {

            Bitmap im = new Bitmap(64, data.GetLength(0), PixelFormat.Format24bppRgb);
            System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, im.Width, im.Height);


            // lock the bitmap for writing 
            BitmapData image = im.LockBits(r, ImageLockMode.ReadWrite, im.PixelFormat);
            IntPtr imgPtr = image.Scan0;

            // declare an array to hold the bytes of the bitmap 
            byte[] imageData = new byte[image.Stride * image.Height];
            int imageDataPointer = 0;
            int batchoffset = 64 * batch;
           
            for (int i = 0; i < data.GetLength(0); i++)
            {
                for (int j = 0; j < 64; j++)
                {
                    byte value = (byte)Math.Min(Math.Max(0, data[i, j + batchoffset]), 255);
                    imageData[imageDataPointer++] = value;
                    imageData[imageDataPointer++] = value;
                    imageData[imageDataPointer++] = value;

                }

            }

              Marshal.Copy(imageData, 0, image.Scan0, imageData.Length);

            im.UnlockBits(image);
            return im;
        }

        /// <summary>
        /// Writes the first 64 columns of an 8-bit image back into the band's columns of data; any
        /// other format is first reduced to its red channel.
        /// </summary>
        private void ImageToData(Bitmap image, ref double[,] data, int batch)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                ExtractChannel channelFilter = new ExtractChannel(RGB.R);
                image = channelFilter.Apply(image);
            }

            // lock source bitmap data
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, 64, image.Height);

            BitmapData bitmapData = image.LockBits(rect,
                ImageLockMode.ReadWrite, image.PixelFormat);

            IntPtr imagePtr = bitmapData.Scan0;

            // define array to hold bytes bitmap
            byte[] imageData = new byte[bitmapData.Stride * bitmapData.Height];

            // copy bitmap data to array
            Marshal.Copy(imagePtr, imageData, 0, imageData.Length);

            for (int i = 0; i < imageData.Length; i++)
            {
                // For an 8-bit image 64 wide the stride is 64, so col runs from 0 to 63; in band
                // 2, col 5 lands in data column 133.
                int row = i / bitmapData.Stride;
                int col = i % bitmapData.Stride;
                data[row,col + 64 * batch] = imageData[i];
            }

            // unlock bitmap
            image.UnlockBits(bitmapData);

        }
    }
}
