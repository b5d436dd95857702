/*
 * Finds blobs in the third 64-column strip of a thresholded matrix and uses their rectangles to
 * rescale the data set. Inside each rectangle, values in batches 1, 2 and 3 (from columns 64, 128
 * and 192) are multiplied by the blob's calibrated data maximum over its calibrated raw maximum.
 * The work is done on a clone of the data set and added under the output key. SetCalibrationPeaks
 * must run first; without a configuration, ApplyFilter returns without output.
 */
using System.Collections.Generic;
using AForge.Imaging;
using MilaBex.FileFormats.FMTank;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MilaBex.SignalProcessing
{
    public class BlobDetection_Normalise : IFilter,INeedsCalibrationFilter
    {
        /// <summary>
        /// Calibration from SetCalibrationPeaks, passed to BlobStatistics for every batch.
        /// </summary>
        ConfigDetails Configuration;
        TopBottomSetting TBSettings;
        enum Batch
        {
            Z = 0,
            X = 1,
            Y = 2,
            UP = 3,
        }

        string _inputNameDataRAW;
        string _inputNameData;
        string _inputNameThreshold;
        string _output;
        /// <summary>
        /// DataSet is scaled, ThresholdedDataSet supplies the blobs, DataSetRAW supplies the
        /// reference maxima, and output names the result.
        /// </summary>
        public BlobDetection_Normalise(string DataSet, string ThresholdedDataSet,string DataSetRAW, string output)
        {
            _inputNameDataRAW = DataSetRAW;
            _inputNameData = DataSet;
            _inputNameThreshold = ThresholdedDataSet;
            _output = output;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            if (Configuration == null)
            {
                return;
            }

            // Working on a clone leaves the input unchanged, and cells outside blob boxes keep
            // their original values.
            double[,] TemporaryData = (double[,])previousData[_inputNameData].Clone();

            // The thresholded matrix must be at least 256 columns wide for the four strip clones.
            Bitmap Map = MakeImage(previousData[_inputNameThreshold]);
            Bitmap[] BmpClones = new Bitmap[4];
            BmpClones[0] = Map.Clone(new Rectangle(0, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);
            BmpClones[1] = Map.Clone(new Rectangle(64, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);
            BmpClones[2] = Map.Clone(new Rectangle(128, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);
            BmpClones[3] = Map.Clone(new Rectangle(192, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);

            Rectangle[] rects;

            // Size limits run from one pixel up to the 64-column strip width.
            BlobCounter BC1 = new BlobCounter();
            BC1.MaxHeight = 20000;
            BC1.MaxWidth = 64;
            BC1.MinHeight = 1; BC1.MinWidth = 1;
            BC1.CoupledSizeFiltering = true;
            BC1.FilterBlobs = true;
            BC1.ObjectsOrder = ObjectsOrder.XY;

            // Each ProcessImage call replaces the previous blobs, so only the third strip's
            // rectangles, taken right after it is processed, are kept.
            BC1.ProcessImage(BmpClones[0]);
            BC1.ProcessImage(BmpClones[1]);
            BC1.GetObjectsRectangles();

            BC1.ProcessImage(BmpClones[2]);
            rects = BC1.GetObjectsRectangles();


            BC1.ProcessImage(BmpClones[3]);
            BC1.GetObjectsRectangles();
            // Rectangles are plain values, so the bitmaps can be disposed before they are used.
            Map.Dispose();
            foreach (Bitmap clone in BmpClones)
            {
                clone.Dispose();
            }


            #region Batch 1
            // The third strip's blob boxes are reused for batches 1 to 3 by shifting them by each
            // batch's column offset; batch 0 is left as cloned.
            int BatchNumber = 1;
            int BatchOffset = 64;

            ApplyNormalisationToBatch(ref previousData, ref TemporaryData, rects, BatchOffset, BatchNumber);
            #endregion Batch 1

            #region Batch 2
            BatchNumber = 2;
            BatchOffset = 128;
            ApplyNormalisationToBatch(ref previousData, ref TemporaryData, rects, BatchOffset, BatchNumber);
            #endregion Batch 2

            #region Batch 3
            BatchNumber = 3;
            BatchOffset = 192;
            ApplyNormalisationToBatch(ref previousData, ref TemporaryData, rects, BatchOffset, BatchNumber);
            #endregion Batch 3

            // Dictionary.Add throws if _output is already a key.
            previousData.Add(_output, TemporaryData);
        }
        /// <summary>
        /// Scales every cell inside each blob box of one batch by the blob's calibrated data
        /// maximum over its calibrated raw maximum. A data max of 120 and a raw max of 60 give a
        /// ratio of 2, so a cell of 50 becomes 100. A raw maximum of zero makes the ratio infinite
        /// or NaN.
        /// </summary>
        private void ApplyNormalisationToBatch(ref Dictionary<string, double[,]> previousData, ref double[,] dataOut, Rectangle[] rects,int BatchOffset, int BatchNumber)
        {
            double CurrentData;
            BlobStatistics sf = new BlobStatistics(Configuration);
            Rectangle[] Rects3 = rects;
            BlobStatistics.StatisticsOfBlobs CBlobStats = new BlobStatistics.StatisticsOfBlobs();
            BlobStatistics.StatisticsOfBlobs BlobStats = new BlobStatistics.StatisticsOfBlobs();
            // Both statistics use the same rectangles, batch offset and batch number; only the
            // source key differs.
            BlobStats = sf.GetBlobStatistics_Calibrated(ref Rects3, ref previousData, _inputNameDataRAW, BatchOffset, BatchNumber);
            CBlobStats = sf.GetBlobStatistics_Calibrated(ref Rects3, ref previousData, _inputNameData, BatchOffset, BatchNumber);
            
            //Iterate through all the different blobs
            for (int w = 0; w < Rects3.Length; w++)
            {
                double scanWidth = Rects3[w].Width;
                double scanHeight = Rects3[w].Height;

                double TargetRatio = (CBlobStats.Blob[w].Max.Val / BlobStats.Blob[w].Max.Val);
                //Iterate through all the locations in each blob
                for (int X = 0; X < Rects3[w].Width; X++)
                {
                    for (int Y = 0; Y < Rects3[w].Height; Y++)
                    {

                        // Values are read from the unscaled data set, so the whole bounding box
                        // (not just the blob pixels) is scaled exactly once.
                        CurrentData = previousData[_inputNameData][Rects3[w].Y + Y, BatchOffset + Rects3[w].X + X];
                        dataOut[Rects3[w].Y + Y, BatchOffset + Rects3[w].X + X] = (double)CurrentData * TargetRatio;

                    }
                }
            }
        }
        /// <summary>
        /// Maps a value onto 0–1 in five 0.2-wide bands bounded by four ascending peaks from
        /// PeaksList[set]: entries 0–3 for top and 4–7 otherwise. The position within the band is
        /// scaled by 0.2 and added to the band's base.
        /// </summary>
        private double CalculatePercentage(double source,Batch set,bool isTop)
        {
            float percentage = 0;
            float bottom = 0, top = 0;
            double additionalpercent = 0;
            int offset = 0;
            if(!isTop)
            {
                offset = 4;
            }
            // Below the first peak the band runs from zero, so source 5 with a first peak of 10
            // gives 0.1.
            if (source < Configuration.PeaksList[(int)set][0 + offset])
            {
                bottom = 0;
                top = Configuration.PeaksList[(int)set][0 + offset];
            }
            else if (source >= Configuration.PeaksList[(int)set][0 + offset] && source < Configuration.PeaksList[(int)set][1 + offset])
            {
                bottom = Configuration.PeaksList[(int)set][0 + offset];
                top = Configuration.PeaksList[(int)set][1 + offset];
                additionalpercent = 0.2f;
            }
            else if (source >= Configuration.PeaksList[(int)set][1 + offset] && source < Configuration.PeaksList[(int)set][2 + offset])
            {
                bottom = Configuration.PeaksList[(int)set][1 + offset];
                top = Configuration.PeaksList[(int)set][2 + offset];
                additionalpercent = 0.4f;
            }
            else if (source >= Configuration.PeaksList[(int)set][2 + offset] && source < Configuration.PeaksList[(int)set][3 + offset])
            {
                bottom = Configuration.PeaksList[(int)set][2 + offset];
                top = Configuration.PeaksList[(int)set][3 + offset];
                additionalpercent = 0.6f;
            }
            else if (source >= Configuration.PeaksList[(int)set][3 + offset])
            {
                // Past the last peak the previous gap is repeated: peaks 30 and 40 give a top of
                // 50, so source 45 maps to 0.9.
                bottom = Configuration.PeaksList[(int)set][3 + offset];
                top = Configuration.PeaksList[(int)set][3 + offset] +
                    (Configuration.PeaksList[(int)set][3 + offset] - Configuration.PeaksList[(int)set][2 + offset]);
                additionalpercent = 0.8f;
            }
            percentage = (float)((source - bottom) / (top - bottom));
            percentage = (float)((0.2f * percentage) + additionalpercent);
            // Results beyond the extended band are clamped to 1, and negative sources to 0.
            if (percentage > 1) percentage = 1;
            if (percentage < 0) percentage = 0;
            return percentage;
        }

        /// <summary>
        /// Copies unconverted data values in columns 128–191 into a new 256-column matrix under
        /// TOP, wherever the mask pixel's blue byte (the low byte of ToArgb) is nonzero.
        /// </summary>
        public void CreateTopMask(ref Dictionary<string, double[,]> previousData, ref Bitmap BMP_Top_Mask)
        {
            int MaskHitTop;
            double[,] Top_Data = new double[previousData[_inputNameData].GetLength(0), 64 * 4];
            int batchZ = 2;
            for (int k = 0; k < Top_Data.GetLength(0); k++)
            {
                for (int l = 0; l < 64; l++)//Iterate through all z sensors per scan
                {
                    MaskHitTop = (byte)BMP_Top_Mask.GetPixel(l, k).ToArgb();
                    if (MaskHitTop > 0)
                    {
                        Top_Data[k, batchZ * 64 + l] = previousData[_inputNameData][k, l + (batchZ * 64)];
                    }
                }
            }
            previousData.Add("TOP", Top_Data);
        }

        /// <summary>
        /// Works like CreateTopMask but multiplies each copied value by BottomDefectIncreaseFactor
        /// and adds the result under BOTTOM.
        /// </summary>
        public void CreateBottomMask(ref Dictionary<string, double[,]> previousData, ref Bitmap BMP_Bottom_Mask,double BottomDefectIncreaseFactor)
        {
            int MaskHitBottom;
            double[,] Bottom_Data = new double[previousData[_inputNameData].GetLength(0), 64 * 4];

            Bottom_Data = new double[previousData[_inputNameData].GetLength(0), 64 * 4];
            int batchZ = 2;
            for (int k = 0; k < Bottom_Data.GetLength(0); k++)
            {
                for (int l = 0; l < 64; l++)//Iterate through all z sensors per scan
                {
                    MaskHitBottom = (byte)BMP_Bottom_Mask.GetPixel(l, k).ToArgb();
                    if (MaskHitBottom > 0)
                    {
                        Bottom_Data[k, batchZ * 64 + l] = previousData[_inputNameData][k, l + (batchZ * 64)] * BottomDefectIncreaseFactor;
                    }
                }
            }
            previousData.Add("BOTTOM", Bottom_Data);
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        /// <summary>
        /// Builds an 8bpp indexed bitmap, one byte per value, copied as one block. This matches the
        /// bitmap rows only when the stride equals the width, as for widths that are multiples of
        /// four.
        /// </summary>
        public Bitmap MakeImage(double[,] previousData)
        {
            Bitmap bmn;
            long ScanHeight;
            int ScanWidth;
            int BytesPerPixel = 1;
            int i = 0;

            PixelFormat fmt = PixelFormat.Format8bppIndexed;

            ScanWidth = previousData.GetLength(1);
            ScanHeight = previousData.GetLength(0);

            byte[] RawData = new byte[(ScanWidth * ScanHeight)* BytesPerPixel];

            BytesPerPixel = 1;
            Normalise(ref previousData, ref RawData, BytesPerPixel, ScanWidth, (int)ScanHeight);

            bmn = new Bitmap(ScanWidth, (int)ScanHeight, fmt);

            BitmapData bmd = bmn.LockBits(new Rectangle(0, 0, bmn.Width, bmn.Height)
                            , ImageLockMode.WriteOnly, bmn.PixelFormat);
            Marshal.Copy(RawData, i, bmd.Scan0, (bmn.Width * bmn.Height * BytesPerPixel));

            bmn.UnlockBits(bmd);
            return bmn;
        }

        /// <summary>
        /// Writes values row by row, each cast to byte with its fraction dropped. No rescaling
        /// happens, so inputs should already lie in 0–255.
        /// </summary>
        private void Normalise(ref double[,] inputData, ref byte[] RawData, int BytesPerPixel, int ScanWidth, int ScanHeight)
        {

            int iteratorX = 0;
            long iteratorY = 0;
            int stepCounter = 0;
            int stepper = 0;
            for (iteratorY = 0; iteratorY < ScanHeight; iteratorY++)
            {
                for (iteratorX = 0; iteratorX < ScanWidth; iteratorX++)
                {
                    for (stepper = 0; stepper < BytesPerPixel; stepper++)
                    {
                        RawData[stepCounter] = (byte)(inputData[iteratorY, iteratorX]);
                        stepCounter++;
                    }
                }
            }
        }

        /// <summary>
        /// Must run before ApplyFilter, which produces no output while Configuration is null.
        /// </summary>
        public void SetCalibrationPeaks(ConfigDetails peaks, TopBottomSetting TB)
        {
            Configuration = peaks;
            TBSettings = TB;

        }
    }
}
