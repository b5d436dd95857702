/*
 * Splits a thresholded matrix into four 64-column strips and finds connected blobs in the third
 * and fourth strips with AForge's BlobCounter. Each third-strip blob is classed as top or bottom
 * by comparing its calibrated statistics with those of an overlapping fourth-strip blob. Top and
 * bottom blobs are painted into two 64-wide masks. CreateTopBottomMask then turns the matching
 * third-strip cells of the data matrix into calibrated percentages stored under TOPBOTTOM, TOP and
 * BOTTOM. SetCalibrationPeaks must run first, or ApplyFilter returns at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using AForge.Imaging;
using AForge;
using System.Runtime.InteropServices;
using MilaBex.FileFormats.FMTank;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace MilaBex.SignalProcessing
{
    public class BlobDetection_Image
    {
        /// <summary>
        /// Calibration set by SetCalibrationPeaks; BlobStatistics receives it and
        /// CalculatePercentage reads its PeaksList.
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

        /// <summary>
        /// Dictionary keys for three matrices: the raw data used for blob statistics, the data
        /// converted into percentages, and the thresholded matrix that blobs are found in.
        /// </summary>
        string _inputNameDataRAW;
        string _inputNameData;
        string _inputNameThreshold;
        public BlobDetection_Image()
        {
          
        }

        /// <summary>
        /// Counts blobs over a whole bitmap in one pass. With FilterBlobs off the size limits are
        /// not applied, so every blob's bounding box is returned.
        /// </summary>
        public Rectangle[] GetRectangles(Bitmap Map)
        {
            BlobCounter BC1 = new BlobCounter();
            BC1.MaxHeight = 20000;
            BC1.MaxWidth =20000;
            BC1.MinHeight = 1; BC1.MinWidth = 1;
            BC1.CoupledSizeFiltering = true;
            BC1.FilterBlobs = false;
            BC1.ObjectsOrder = ObjectsOrder.XY;
            BC1.ProcessImage(Map);
            return BC1.GetObjectsRectangles();
        }
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            if (Configuration == null)
            {
                return;
            }
            // Each matrix value becomes one byte of an 8-bit image; the matrix needs at least 256
            // columns for the strip clones.
            Bitmap Map = MakeImage(previousData[_inputNameThreshold]);
            Bitmap[] BmpClones = new Bitmap[4];
            BmpClones[0] = Map.Clone(new Rectangle(0, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);
            BmpClones[1] = Map.Clone(new Rectangle(64, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);
            BmpClones[2] = Map.Clone(new Rectangle(128, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);
            BmpClones[3] = Map.Clone(new Rectangle(192, 0, 64, Map.Height), PixelFormat.Format8bppIndexed);

            Rectangle[] rects;

            // Size limits run from one pixel up to the full 64-column strip width.
            BlobCounter BC1 = new BlobCounter();
            BC1.MaxHeight = 20000;
            BC1.MaxWidth = 64;
            BC1.MinHeight = 1; BC1.MinWidth = 1;
            BC1.CoupledSizeFiltering = true;
            BC1.FilterBlobs = true;
            BC1.ObjectsOrder = ObjectsOrder.XY;

            // Each ProcessImage call replaces the counter's previous blobs, so each
            // GetObjectsRectangles call reports only the strip just processed.
            BC1.ProcessImage(BmpClones[0]);
            BC1.GetObjectsRectangles();

            BC1.ProcessImage(BmpClones[1]);
            BC1.GetObjectsRectangles();

            // Rectangles use strip-local columns 0–63, so third-strip and fourth-strip blobs share
            // one coordinate space and can be tested for overlap directly.
            BC1.ProcessImage(BmpClones[2]);
            rects = BC1.GetObjectsRectangles();

            BC1.ProcessImage(BmpClones[3]);
            var pastRects2 = BC1.GetObjectsRectangles();


            BlobStatistics sf = new BlobStatistics(Configuration);

            Stopwatch s1 = new Stopwatch();
            s1.Start();
            BlobStatistics.StatisticsOfBlobs BlobStats = new BlobStatistics.StatisticsOfBlobs();
            BlobStatistics.StatisticsOfBlobs CBlobStats = new BlobStatistics.StatisticsOfBlobs();
            // Fourth-strip blobs are measured at column offset 192 with batch 3, and third-strip
            // blobs at 128 with batch 2. The loop reads BlobStats.Blob[k] beside pastRects2[k] and
            // CBlobStats.Blob[i] beside rects[i].
            BlobStats = sf.GetBlobStatistics_Calibrated(ref pastRects2, ref previousData, _inputNameDataRAW, 192, 3);
            s1.Stop();
            s1.Restart();
            CBlobStats = sf.GetBlobStatistics_Calibrated(ref rects, ref previousData, _inputNameDataRAW, 128, 2);
            s1.Stop();

            // New bitmaps default to 32bpp ARGB; filling them black leaves every colour byte zero
            // until a blob box is drawn.
            Bitmap Top_Map = new Bitmap(64, Map.Height);
            Bitmap Bottom_Map = new Bitmap(64, Map.Height);
            Graphics gr = Graphics.FromImage(Top_Map);
            Graphics gr2 = Graphics.FromImage(Bottom_Map);
            gr.FillRectangle(Brushes.Black, new Rectangle(0, 0, Top_Map.Width, Top_Map.Height));
            gr2.FillRectangle(Brushes.Black, new Rectangle(0, 0, Bottom_Map.Width, Bottom_Map.Height));
            // Appends to Stats.txt in the current working directory, writing a fresh header on
            // every call.
            StreamWriter sw = new StreamWriter("Stats.txt", true);
            sw.WriteLine();
            sw.WriteLine("MFLLoop  Width   Height  |  UPLoop  Width   Height  \t\t |    Var_Normalized    Diff_UP    Diff_MFL    Diff_Ratio    isTop   \t| Diff_Max    Diff_Min   |  UP_Sum     MFL_Sum     Diff_Sum");
            bool isTop = false;
            double var1, var2, var_Change;
            // For each third-strip blob, fourth-strip blobs are scanned in order. The first
            // overlapping one that passes either threshold marks the blob top and ends the scan;
            // overlaps that fail are logged and the scan continues.
            for (int i = 0; i < rects.Length; i++)
            {
                isTop = false;
                for (int k = 0; k < pastRects2.Length; k++)
                {
                    if (rects[i].IntersectsWith(pastRects2[k]))
                    {
                        double diff = BlobStats.Blob[k].Sum - CBlobStats.Blob[i].Sum;
                        double diff_Max = BlobStats.Blob[k].Max.Val - CBlobStats.Blob[i].Max.Val;
                        double diff_Min = BlobStats.Blob[k].Min.Val - CBlobStats.Blob[i].Min.Val;
                        // Example: a fourth-strip max of 80 and min of 20 give 200, and a
                        // third-strip max of 40 and min of 10 give 100, so diff_MaxMin3 is 2. A
                        // zero denominator yields infinity or NaN, not an exception.
                        double diff_MaxMin =(BlobStats.Blob[k].Max.Val + BlobStats.Blob[k].Min.Val)*2;
                        double diff_MaxMin2 =( CBlobStats.Blob[i].Max.Val + CBlobStats.Blob[i].Min.Val)*2;
                        double diff_MaxMin3 =diff_MaxMin/  diff_MaxMin2;
                        var1 = (BlobStats.Blob[k].Variance / (BlobStats.Blob[k].Height * BlobStats.Blob[k].Width));
                        var2 = (CBlobStats.Blob[i].Variance / (CBlobStats.Blob[i].Height * CBlobStats.Blob[i].Width));
                        var_Change = var1 / var2;
                        var_Change = BlobStats.Blob[k].Variance / CBlobStats.Blob[i].Variance;
                        // A blob is top when the ratio reaches the ratio threshold or the absolute
                        // max difference is within the max threshold; a ratio threshold of 1.5
                        // makes the example top.
                        if ((Math.Abs(diff_MaxMin3) >= TBSettings.TopBottomRatio_Diff_Ratio )|| Math.Abs(diff_Max) <= TBSettings.TopBottomRatio_Diff_Max )
                        {
                            // Copies the blob's bounding box from the third strip into the same
                            // place on the mask, so the mask carries the thresholded pixels rather
                            // than a filled rectangle.
                            gr.DrawImage(BmpClones[2], rects[i], rects[i], GraphicsUnit.Pixel);
                            isTop = true;
                        }
                        sw.WriteLine(i.ToString() + "\t" + CBlobStats.Blob[i].Width.ToString() + "\t" + CBlobStats.Blob[i].Height.ToString() + "  \t| " + k.ToString() + " \t" + BlobStats.Blob[k].Width.ToString() + " \t" + BlobStats.Blob[k].Height.ToString() + "  \t|  " + 
                            var_Change.ToString() +  "  \t  " + diff_MaxMin + "  \t  " + diff_MaxMin2 + "  \t  " + diff_MaxMin3 +"  \t  "+ isTop.ToString() +" |  \t  "+ diff_Max + "  \t  " + diff_Min + " | \t  " + BlobStats.Blob[k].Sum + " | \t  " + CBlobStats.Blob[i].Sum + " | \t  " + diff);
                    }
                    if (isTop) break;
                }
                // Blobs with no passing overlap, including those that overlap nothing, go to the
                // bottom mask.
                if (!isTop) gr2.DrawImage(BmpClones[2], rects[i], rects[i], GraphicsUnit.Pixel);
            }
            sw.Dispose();
            gr.Dispose();
            gr2.Dispose();
            double factor = 1;
            s1.Restart();
            CreateTopBottomMask(ref previousData, ref Top_Map, ref Bottom_Map, factor);
            s1.Stop();
            Top_Map.Dispose();
            Bottom_Map.Dispose();
            foreach (Bitmap clone in BmpClones) clone.Dispose();
            Map.Dispose();
        }
        /// <summary>
        /// For every nonzero mask pixel within the data matrix's rows, converts the data value in
        /// the matching column of 128–191 into a 0–100 percentage. Bottom hits use the second set
        /// of peaks and fill TOPBOTTOM and BOTTOM. Top-only hits use the first set and fill
        /// TOPBOTTOM and TOP. Every other cell stays 0. The masks need at least as many rows as the
        /// data matrix. The keys are added with Dictionary.Add, so one dictionary can take only one
        /// call.
        /// </summary>
        public void CreateTopBottomMask(ref Dictionary<string, double[,]> previousData, ref Bitmap bmpTopMask, ref Bitmap bmpBottomMask, double BottomDefectIncreaseFactor)
        {
            int MaskHitTop;
            int MaskHitBottom;
            double[,] Top_Data = new double[previousData[_inputNameData].GetLength(0), 256];
            double[,] Top_Data2 = new double[previousData[_inputNameData].GetLength(0), 256];
            double[,] Bottom_Data = new double[previousData[_inputNameData].GetLength(0), 256];
            int batchZ = 2;
            var Size = new Rectangle(0, 0, bmpTopMask.Width, bmpTopMask.Height);
            BitmapData bmpTopMaskData = bmpTopMask.LockBits(Size, ImageLockMode.ReadOnly, bmpTopMask.PixelFormat);
            BitmapData bmpBottomMaskData = bmpBottomMask.LockBits(Size, ImageLockMode.ReadOnly, bmpBottomMask.PixelFormat);
            var scan0Top = bmpTopMaskData.Scan0;
            var scan0Bottom = bmpBottomMaskData.Scan0;

            var strideTop = bmpTopMaskData.Stride;
            var heightTop = bmpTopMask.Height;
            var sizeTop = Math.Abs(strideTop) * heightTop;

            var strideBottom = bmpBottomMaskData.Stride;
            var heightBottom = bmpBottomMask.Height;
            var sizeBottom = Math.Abs(strideBottom) * heightBottom;

            var dataTop = new byte[sizeTop];
            var dataBottom = new byte[sizeBottom];
            Marshal.Copy(scan0Top, dataTop, 0, sizeTop);
            Marshal.Copy(scan0Bottom, dataBottom, 0, sizeBottom);
            double percent;
            int offset = batchZ * 64;
            {
                int TempStride;
                for (int y = 0; y < Top_Data.GetLength(0); y++)
                {
                    TempStride = strideTop * y;
                    for (int x = 0; x < 64; x++)
                    {
                        // Masks are 32bpp ARGB with four bytes per pixel, blue first, so x << 2
                        // reads pixel x's blue byte. Both masks share size and format, so the top
                        // stride fits the bottom buffer too.
                        MaskHitTop = dataTop[TempStride + (x << 2)];
                        MaskHitBottom = dataBottom[TempStride + (x << 2)];
                        // Bottom is tested first, so a pixel set in both masks counts as bottom.
                        if (MaskHitBottom > 0)
                        {
                            percent = CalculatePercentage(previousData[_inputNameData][y, x + offset], Batch.Y, false);
                            Top_Data[y, offset + x] = percent * 100;
                            Bottom_Data[y, offset + x] = percent * 100;
                        }
                        else if (MaskHitTop > 0)
                        {
                            percent = CalculatePercentage(previousData[_inputNameData][y, x + offset], Batch.Y, true);
                            Top_Data[y, offset + x] = percent * 100;
                            Top_Data2[y, offset + x] = percent * 100;
                        }
                    }
                }
            }

            bmpBottomMask.UnlockBits(bmpBottomMaskData);
            bmpTopMask.UnlockBits(bmpTopMaskData);

            // Dictionary.Add throws ArgumentException if any of these keys is already present.
            previousData.Add("TOPBOTTOM", Top_Data);
            previousData.Add("TOP", Top_Data2);
            previousData.Add(("BOTTOM"), Bottom_Data);
        }
        /// <summary>
        /// Maps a value onto 0–1 in five bands of width 0.2, using four ascending peaks from
        /// PeaksList[set]: entries 0–3 when isTop and 4–7 otherwise. Example with peaks 10, 20, 30,
        /// 40 and source 25: the band is 20–30 and the position is 0.5, so the result is 0.2 × 0.5
        /// + 0.4 = 0.5.
        /// </summary>
        private double CalculatePercentage(double source, Batch set, bool isTop)
        {

            float percentage = 0;
            float bottom = 0, top = 0;
            double additionalpercent = 0;
            int offset = 0;
            if (!isTop)
            {
                offset = 4;
            }
            // Below the first peak the band starts at zero with base 0, so source 5 with a first
            // peak of 10 gives 0.1.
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
                // Past the last peak the band width repeats the previous gap. Peaks 30 and 40 give
                // a top of 50, so source 45 yields 0.9 and source 60 yields 1.2, which is clamped
                // to 1.
                bottom = Configuration.PeaksList[(int)set][3 + offset];
                top = Configuration.PeaksList[(int)set][3 + offset] +
                    (Configuration.PeaksList[(int)set][3 + offset] - Configuration.PeaksList[(int)set][2 + offset]);
                additionalpercent = 0.8f;
            }
            percentage = (float)((source - bottom) / (top - bottom));
            percentage = (float)((0.2f * percentage) + additionalpercent);
            if (percentage > 1) percentage = 1;
            if (percentage < 0) percentage = 0;
            return percentage;
        }

        /// <summary>
        /// Wherever the mask pixel's low ARGB byte (blue) is nonzero, copies the unconverted data
        /// value in columns 128–191 into a new 256-column matrix added under TOP. GetPixel is
        /// called once per pixel.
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
        /// Same as CreateTopMask but writes BOTTOM and multiplies each copied value by
        /// BottomDefectIncreaseFactor, so a factor of 1 copies values unchanged.
        /// </summary>
        public void CreateBottomMask(ref Dictionary<string, double[,]> previousData, ref Bitmap BMP_Bottom_Mask, double BottomDefectIncreaseFactor)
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
        /// Builds an 8bpp indexed bitmap with one byte per value and copies the buffer as one
        /// block. That block matches the bitmap rows only while the stride equals the width, as for
        /// widths that are multiples of four.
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

            byte[] RawData = new byte[(ScanWidth * ScanHeight) * BytesPerPixel];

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
        /// Writes values row by row, each cast to byte with its fraction dropped and repeated
        /// BytesPerPixel times. Nothing is rescaled, so values should already lie in 0–255.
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
        /// Must be called before ApplyFilter, which does nothing while Configuration is null.
        /// </summary>
        public void SetCalibrationPeaks(ConfigDetails peaks,TopBottomSetting TB)
        {
            Configuration = peaks;
            TBSettings=TB;

        }
    }
}
