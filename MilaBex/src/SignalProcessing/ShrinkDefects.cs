/*
 * Builds a reduced copy of a data set that keeps, inside each detected blob, only the values above
 * a fraction of that blob's maximum. A thresholded data set is drawn as an 8-bit bitmap and cut
 * into four 64-column strips, and blobs are found in each strip. Blob statistics for strips 1 to 3
 * drive three parallel tasks that copy qualifying values from the data to shrink into a new
 * 256-column array; every other cell stays zero. ApplyFilter stores the rectangles, statistics,
 * result array and dictionary in fields before it starts the tasks that read them. Without
 * calibration peaks, and on the GPU path, the input is only stored again under the output name.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace MilaBex.SignalProcessing
{
    public class ShrinkDefects : IFilter, INeedsCalibrationFilter, IGpuFilter
    {
        global::MilaBex.FileFormats.FMTank.ConfigDetails _calibrationPeaks;
        TopBottomSetting TBSettings;
        string _inputNameDataToShrink, _inputNameDataM128, _inputNameThreshold, _outputName;
        double _ShrinkRatio;

        public ShrinkDefects(string DataSetM128, string ThresholdedDataSet, string DataSetToShrink, double ShrinkRatio, string outputName)
        {
            this._inputNameDataToShrink = DataSetToShrink;
            this._inputNameDataM128 = DataSetM128;
            this._inputNameThreshold = ThresholdedDataSet;
            this._ShrinkRatio = ShrinkRatio;
            this._outputName = outputName;
        }

        Rectangle[] rectsZ, rectsX, rectsY, rectsUP;
        BlobStatistics.StatisticsOfBlobs UP_Stats, MFL_StatsY, MFL_StatsX;
        double[,] data;
        Dictionary<string, double[,]> _previousData;

        /// <summary>
        /// Expects the threshold set to have at least 256 columns for the four strip clones. The
        /// data to shrink must have at least as many rows as the threshold set, because blob rows
        /// index it directly.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            // Without calibration peaks no shrinking happens. The unfiltered array is registered
            // under TOP, TOPBOTTOM, BOTTOM and the output name, each only if the key is absent, so
            // all of these keys refer to the same array object.
            if (_calibrationPeaks == null)
            {
                if (!previousData.ContainsKey("TOP"))
                    previousData.Add("TOP", previousData[_inputNameDataToShrink]);

                if (!previousData.ContainsKey("TOPBOTTOM"))
                    previousData.Add("TOPBOTTOM", previousData[_inputNameDataToShrink]);

                if (!previousData.ContainsKey("BOTTOM"))
                    previousData.Add("BOTTOM", previousData[_inputNameDataToShrink]);

                if (!previousData.ContainsKey(_outputName))
                    previousData.Add(_outputName, previousData[_inputNameDataToShrink]);
                return;
            }

            _previousData = previousData;
            // If the threshold set is missing, nothing is added under the output name.
            if (previousData.ContainsKey(_inputNameThreshold))
            {
                BMP = MakeImage(previousData[_inputNameThreshold]);
                BMP_Batches = new Bitmap[4];

                // Height 1 covers both the 1 by 1 bitmap MakeImage returns for empty input and a
                // one-row input; in either case no output entry is added.
                if (BMP.Height == 1)
                {
                    return;
                }
                else
                {
                    // Strip k covers columns k*64 to k*64+63, so strip 3 spans columns 192 to 255.
                    BMP_Batches[0] = BMP.Clone(new Rectangle(0 * 64, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    BMP_Batches[1] = BMP.Clone(new Rectangle(1 * 64, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    BMP_Batches[2] = BMP.Clone(new Rectangle(2 * 64, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    BMP_Batches[3] = BMP.Clone(new Rectangle(3 * 64, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

                    blobCounter = new AForge.Imaging.BlobCounter();

                    blobCounter.MaxHeight = 20000;
                    blobCounter.MaxWidth = 64;
                    blobCounter.MinHeight = 1;
                    blobCounter.MinWidth = 1;

                    blobCounter.CoupledSizeFiltering = true;
                    blobCounter.FilterBlobs = true;
                    // Rectangles come back ordered by size, and ShrinkDataInBlobs pairs rectangle
                    // i with Stats.Blob[i] by index.
                    blobCounter.ObjectsOrder = AForge.Imaging.ObjectsOrder.Size;

                    // Rectangle coordinates are local to each strip, so X lies between 0 and 63;
                    // ShrinkDataInBlobs adds batch * 64 to reach the real column.
                    blobCounter.ProcessImage(BMP_Batches[0]);
                    rectsZ = blobCounter.GetObjectsRectangles();

                    blobCounter.ProcessImage(BMP_Batches[1]);
                    rectsX = blobCounter.GetObjectsRectangles();

                    blobCounter.ProcessImage(BMP_Batches[2]);
                    rectsY = blobCounter.GetObjectsRectangles();

                    blobCounter.ProcessImage(BMP_Batches[3]);
                    rectsUP = blobCounter.GetObjectsRectangles();

                    BS = new BlobStatistics(_calibrationPeaks);

                    // Each strip's statistics are computed on the data to shrink, with that
                    // strip's starting column: 192, 128 or 64.
                    UP_Stats = BS.GetBlobStatistics(ref rectsUP, ref previousData, _inputNameDataToShrink, 3 * 64);
                    MFL_StatsY = BS.GetBlobStatistics(ref rectsY, ref previousData, _inputNameDataToShrink, 2 * 64);
                    MFL_StatsX = BS.GetBlobStatistics(ref rectsX, ref previousData, _inputNameDataToShrink, 1 * 64);

                    // A fresh zero-filled array receives the result, so cells that do not pass the
                    // blob test remain 0.
                    data = new double[previousData[_inputNameDataToShrink].GetLength(0), 256];

                    // The three tasks write into the shared data array, each only in the columns
                    // of its own strip.
                    var MFLTask_X = Task.Factory.StartNew(() =>
                        {
                            ShrinkDataX();
                        });
                    var MFLTask_Y = Task.Factory.StartNew(() =>
                        {
                            ShrinkDataY();
                        });
                    var UPTask = Task.Factory.StartNew(() =>
                        {
                            ShrinkDataUP();
                        });

                    Task.WaitAll(MFLTask_X, MFLTask_Y, UPTask);
                    // Dictionary.Add throws ArgumentException if the output name already exists in
                    // the dictionary.
                    previousData.Add(_outputName, data);

                    foreach (Bitmap bmp in BMP_Batches)
                        bmp.Dispose();
                    BMP.Dispose();
                    BMP = null;
                    BMP_Batches = null;
                    blobCounter = null;
                    BS = null;
                    GC.Collect();
                }
            }
        }

        void ShrinkDataUP()
        {

            ShrinkDataInBlobs(rectsUP, 3, UP_Stats, ref data, ref _previousData, _ShrinkRatio);
        }

        void ShrinkDataX()
        {
            ShrinkDataInBlobs(rectsX, 1, MFL_StatsX, ref data, ref _previousData, _ShrinkRatio);
        }
        void ShrinkDataY()
        {
            ShrinkDataInBlobs(rectsY, 2, MFL_StatsY, ref data, ref _previousData, _ShrinkRatio);
        }

        /// <summary>
        /// For every blob and every cell in its bounding rectangle, copies the source value into
        /// data when it is strictly greater than the blob's maximum times ShrinkRatio. For example,
        /// with a blob maximum of 40 and ShrinkRatio 0.5, a value of 25 is copied and a value of 20
        /// stays 0. The whole bounding box is tested, including cells outside the blob's own shape.
        /// </summary>
        public void ShrinkDataInBlobs(Rectangle[] rectBlobs, int batch, BlobStatistics.StatisticsOfBlobs Stats, ref double[,] data, ref Dictionary<string, double[,]> previousData, double ShrinkRatio)
        {
            for (int i = 0; i < rectBlobs.Length; i++)
            {
                for (int x = rectBlobs[i].X; x < rectBlobs[i].X + rectBlobs[i].Width; x++)
                {
                    if (x <= 256)
                    {
                        for (int y = rectBlobs[i].Y; y < rectBlobs[i].Y + rectBlobs[i].Height; y++)
                        {
                            if (previousData[_inputNameDataToShrink][y, x + batch * 64] > Stats.Blob[i].Max.Val * ShrinkRatio)
                                data[y, x + (batch * 64)] = previousData[_inputNameDataToShrink][y, x + (batch * 64)];
                        }
                    }
                }
            }
        }

        public void GenerateStructure()
        {

        }
        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
        Bitmap BMP;
        Bitmap[] BMP_Batches;
        AForge.Imaging.BlobCounter blobCounter;
        BlobStatistics BS;
        /// <summary>
        /// Converts a data set into an 8-bit indexed bitmap of the same width and height, one byte
        /// per value; an input with no rows or columns gives a 1 by 1 bitmap. The bytes are copied
        /// into the locked pixel memory in a single block, and a clone of the bitmap is returned.
        /// </summary>
        public Bitmap MakeImage(double[,] previousData)
        {
            System.Drawing.Imaging.PixelFormat PixelSpec = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
            int ScanWidth = previousData.GetLength(1);
            long ScanHeight = previousData.GetLength(0);
            int BytesPerPixel = 1;
            byte[] RawData = new byte[ScanWidth * ScanHeight];

            BytesPerPixel = 1;
            Normalise(ref previousData, ref RawData, BytesPerPixel, ScanWidth, (int)ScanHeight);

            Bitmap digImage;
            if (ScanWidth < 1 || ScanHeight < 1)
            {
                digImage = new Bitmap(1, 1, PixelSpec);
            }
            else
            {
                digImage = new Bitmap(ScanWidth, (int)ScanHeight, PixelSpec);

                //generate and copy byte[] into image's pixel map
                System.Drawing.Imaging.BitmapData digInfo = digImage.LockBits(new Rectangle(0, 0, digImage.Width, digImage.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, digImage.PixelFormat);
                System.Runtime.InteropServices.Marshal.Copy(RawData, 0, digInfo.Scan0, (digImage.Width * digImage.Height) * BytesPerPixel);
                digImage.UnlockBits(digInfo);
            }

            return (Bitmap)digImage.Clone();
        }
        /// <summary>
        /// Fills RawData row by row, one byte per cell, casting each double to byte, which drops
        /// the fractional part; for example, 37.9 becomes 37.
        /// </summary>
        private void Normalise(ref double[,] inputData, ref byte[] RawData, int BytesPerPixel, int ScanWidth, int ScanHeight)
        {
            int x = 0;
            long y = 0;
            int z = 0;
            int Position = 0;

            for (y = 0; y < ScanHeight; y++)
            {
                for (x = 0; x < ScanWidth; x++)
                {
                    for (z = 0; z < BytesPerPixel; z++)
                    {
                        RawData[Position] = (byte)inputData[y, x];

                        Position = Position + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Supplying peaks switches ApplyFilter from the plain pass-through to blob shrinking.
        /// </summary>
        public void SetCalibrationPeaks(global::MilaBex.FileFormats.FMTank.ConfigDetails peaks, TopBottomSetting TB)
        {
            _calibrationPeaks = peaks;
            TBSettings = TB;
        }

        /// <summary>
        /// The GPU path does no shrinking: the same texture is added under the output name, and Add
        /// throws if that name already exists.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            previousDataGpu.Add(_outputName, previousDataGpu[_inputNameDataToShrink]);
        }
    }
}
