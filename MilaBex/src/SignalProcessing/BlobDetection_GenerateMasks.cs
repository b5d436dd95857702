/*
 * Splits the thresholded and raw scan images into 64-column strips, finds blobs in the third
 * thresholded strip with AForge, and sorts each blob into top or bottom by comparing its
 * calibrated level with the brightest raw pixel under it in the fourth raw strip. The result is
 * drawn as white rectangles into two 64-column masks. CreateTopBottomMask then turns the masks
 * into three new 256-column arrays, TOPBOTTOM, TOP and BOTTOM, whose marked cells hold the input
 * data mapped onto 0 to 100 by CalculatePercentage. SetCalibrationPeaks must be called first;
 * without a configuration the filter only stores its input under the three keys. ApplyFilter fills
 * the bitmap fields and disposes them before it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Diagnostics;
using AForge;
using AForge.Imaging;
using AForge.Imaging.Filters;
using NLog;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

//Filter Shared Memory XYZ -> |Find Blob Bounds| -> Filter Shared Memory XYZ

namespace MilaBex.SignalProcessing
{
    public class BlobDetection_GenerateMasks : IFilter, INeedsCalibrationFilter, IGpuFilter
    {
        /// <summary>
        /// Ordinals matter: CalculatePercentage casts a Batch to int to pick the row of
        /// Configuration.PeaksList, so Z, X, Y and UP select rows 0 to 3, matching the strip
        /// numbers in CreateTopBottomMask's switch.
        /// </summary>
        enum Batch { Z, X, Y, UP }

        /// <summary>
        /// Calibration peaks from SetCalibrationPeaks; while null, ApplyFilter only stores its
        /// input under the output keys.
        /// </summary>
        MilaBex.FileFormats.FMTank.ConfigDetails Configuration;
        /// <summary>
        /// Supplies TopBottomRatio_Diff_Max, which only IsTop reads.
        /// </summary>
        TopBottomSetting TBSettings;

        /// <summary>
        /// Dictionary key of the raw data; it feeds the 8-bit image whose fourth strip gives the
        /// per-blob UP level, and it is passed to the blob statistics.
        /// </summary>
        private string _inputNameDataRAW; // This parameter is set in the constructor
        /// <summary>
        /// Key of the data whose values are mapped into the output arrays; its row count also sets
        /// their height.
        /// </summary>
        private string _inputNameData; // This parameter is set in the constructor
        /// <summary>
        /// Key of the thresholded data that blobs are found in; ApplyFilter returns without output
        /// when this key is absent.
        /// </summary>
        private string _inputNameThreshold; // This parameter is set in the constructor

        //  Required GLOBAL variables from MarkII-4 code
        //  Defined Globally for faster processing times
        Bitmap BMP;
        Bitmap BMP_RAW;
        /// <summary>
        /// Four 64-column strips cut from BMP at x = 0, 64, 128 and 192; set to null at the end of
        /// ApplyFilter.
        /// </summary>
        Bitmap[] BMP_Batches;
        /// <summary>
        /// Only entries 2 and 3 are filled, so the disposal loop has to skip nulls.
        /// </summary>
        Bitmap[] BMP_Batches_RAW;

        BlobCounter blobCounter;
        BlobStatistics BS;

        /// <summary>
        /// Both masks are one strip wide (64 pixels) and as tall as the threshold image; white
        /// marks a blob, black the rest.
        /// </summary>
        Bitmap BMP_Top_Mask;
        Bitmap BMP_Bottom_Mask;

        /// <summary>
        /// GenerateTopBottomBitmaps indexes its Blob array with the same counter as the rectangles,
        /// so it needs one entry per rectangle in the same order.
        /// </summary>
        BlobStatistics.StatisticsOfBlobs MFL_Y_Stats_Calibrated;
        BlobStatistics.StatisticsOfBlobs MFL_X_Stats_Calibrated;


        /// <summary>
        /// Stores only the three keys; calibration arrives later through SetCalibrationPeaks.
        /// </summary>
        public BlobDetection_GenerateMasks(string DataSet, string ThresholdedDataSet, string DataSetRAW) //This should only be used for the IR Defect Detection stuff
        {
            _inputNameDataRAW = DataSetRAW;
            _inputNameData = DataSet;
            _inputNameThreshold = ThresholdedDataSet;
        }
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            #region Local variables
            //  Define Object variables
            Stopwatch tempTimer = new Stopwatch();
            Graphics G_TopMask;
            Graphics G_BottomMask;
            #endregion local variables

            // Without calibration the three output keys refer to the same input array, not copies,
            // so a later filter writing into one changes all of them.
            if (Configuration == null)
            {
                if (!previousData.ContainsKey("TOP"))
                {
                    previousData.Add("TOP", previousData[_inputNameData]);
                    previousData.Add("TOPBOTTOM", previousData[_inputNameData]);
                    previousData.Add("BOTTOM", previousData[_inputNameData]);
                }
                return;
            }
            // Returning here adds no output keys, so any later filter that reads TOP, BOTTOM or
            // TOPBOTTOM must cope with their absence.
            if (!previousData.ContainsKey(_inputNameThreshold))
            {
                return;
            }

            #region Make bitmaps from source data
            //  Makes bitmap images and splits them for processing
            //  3 images are processed MFL_X, MFL_Y, MFL_Z
            //  These are the images to process
            BMP = MakeImage(previousData[_inputNameThreshold]);
            // The raw strips are cut using BMP.Height, so both data sets need the same row count,
            // and both images need at least 256 columns for the strip rectangles to fit.
            BMP_RAW = MakeImage(previousData[_inputNameDataRAW]);
            BMP_Batches_RAW = new Bitmap[4];
            // RAW strips 2 and 3 sit at the same columns as threshold strips 2 and 3, so a
            // strip-local blob rectangle addresses the same pixels in either image.
            BMP_Batches_RAW[2] = BMP_RAW.Clone(new Rectangle(128, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BMP_Batches_RAW[3] = BMP_RAW.Clone(new Rectangle(192, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            // A separate copy of RAW strip 3 is handed to GenerateTopBottomBitmaps, which reads
            // its bytes to find the brightest pixel under each blob.
            Bitmap orig_RAW = BMP_RAW.Clone(new Rectangle(192, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BMP_Batches = new Bitmap[4];
            BMP_Batches[0] = BMP.Clone(new Rectangle(0, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BMP_Batches[1] = BMP.Clone(new Rectangle(64, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BMP_Batches[2] = BMP.Clone(new Rectangle(128, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BMP_Batches[3] = BMP.Clone(new Rectangle(192, 0, 64, BMP.Height), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            // AForge Merge keeps the brighter of each pixel pair, so RAW strip 2 takes on every
            // 255 pixel of thresholded strip 2.
            Merge merge = new Merge(BMP_Batches[2]);
            merge.ApplyInPlace(BMP_Batches_RAW[2]);
            #endregion  Make bitmaps from source data


            #region Blob processing
            //  Begin blob processing
            //  Set properties of blobCounter so that only whole columns are accepted
            blobCounter = new BlobCounter();
            // MaxWidth equals the strip width, and minimums of 1 keep blobs of any size here.
            blobCounter.MaxHeight = 20000;
            blobCounter.MaxWidth = 64;
            blobCounter.MinHeight = 1;
            blobCounter.MinWidth = 1;
            // Coupled filtering drops a blob only when both its width and height are below the
            // minimum, or both above the maximum; Size order returns the largest blobs first.
            blobCounter.CoupledSizeFiltering = true;
            blobCounter.FilterBlobs = true;
            blobCounter.ObjectsOrder = ObjectsOrder.Size;
            // Strips 0 and 1 are processed but their rectangles are not kept; only strips 2 and 3
            // produce results.
            blobCounter.ProcessImage(BMP_Batches[0]);
            blobCounter.GetObjectsRectangles();

            blobCounter.ProcessImage(BMP_Batches[1]);
            blobCounter.GetObjectsRectangles();

            blobCounter.ProcessImage(BMP_Batches[2]);
            // These rectangles are local to the strip, with X from 0 to 63, which is why the
            // offset 128 is passed with them below.
            Rectangle[] MFL_X_Rects = blobCounter.GetObjectsRectangles();
            // Under coupled filtering, raising the minimum to 5 for strip 3 removes only blobs
            // smaller than 5 in both width and height.
            blobCounter.MinHeight = 5;
            blobCounter.MinWidth = 5;
            blobCounter.ProcessImage(BMP_Batches[3]);
            Rectangle[] UP_Rects = blobCounter.GetObjectsRectangles();
            #endregion Blob processing


            #region Bs Defn and output
            BS = new BlobStatistics(Configuration);
            tempTimer.Start();
            tempTimer.Stop();
            tempTimer.Restart();
            // Offset 128 and batch 2 point the statistics at the third strip's columns of the raw
            // data; the result must hold one Blob entry per rectangle.
            MFL_Y_Stats_Calibrated = BS.GetBlobStatistics_Calibrated(ref MFL_X_Rects, ref previousData, _inputNameDataRAW, 128, 2);
            tempTimer.Stop();
            #endregion Bs Defn and output


            // A Bitmap made without a format is 32 bits per pixel, which CreateTopBottomMask
            // relies on when it steps four bytes per pixel.
            BMP_Top_Mask = new Bitmap(64, BMP.Height);
            BMP_Bottom_Mask = new Bitmap(64, BMP.Height);

            G_TopMask = Graphics.FromImage(BMP_Top_Mask);
            G_BottomMask = Graphics.FromImage(BMP_Bottom_Mask);
            // Black fill makes every byte zero, so unmarked pixels read as 0 in
            // CreateTopBottomMask.
            G_TopMask.FillRectangle(Brushes.Black, new Rectangle(0, 0, BMP_Top_Mask.Width, BMP_Top_Mask.Height));
            G_BottomMask.FillRectangle(Brushes.Black, new Rectangle(0, 0, BMP_Bottom_Mask.Width, BMP_Bottom_Mask.Height));
            // Stats.txt is opened for append in the working directory, so each run adds a
            // separator line followed by a header and one row per blob.
            StreamWriter outfile = new StreamWriter("Stats.txt", true);
            outfile.WriteLine("------------------------------");
            GenerateTopBottomBitmaps(ref MFL_X_Rects, ref MFL_Y_Stats_Calibrated, ref outfile, ref G_TopMask, ref G_BottomMask, orig_RAW);
            outfile.Flush();
            outfile.Dispose();
            G_TopMask.Dispose();
            G_BottomMask.Dispose();
            //Apply the Top and Bottom Masks

            #region Top/bottom mask processing
            double BottomDefectIncreaseFactor = 1;
            tempTimer.Restart();
            // Batch 2 selects data columns 128 to 191 and the Y row of the calibration peaks.
            CreateTopBottomMask(ref previousData, ref BMP_Top_Mask, ref BMP_Bottom_Mask, BottomDefectIncreaseFactor, 2);
            // The masks can be released once CreateTopBottomMask has copied their bytes into
            // managed arrays.
            BMP_Top_Mask.Dispose();
            BMP_Bottom_Mask.Dispose();
            tempTimer.Stop();
            #endregion Top/bottom mask processing



            #region Memory Management
            //  Manually make sure to inform GC that these do not need to be used
            //  This is to free any lingering memory definitions so that it no longer holds the data, otherwise we leak memory
            foreach (Bitmap bmp in BMP_Batches)
                bmp.Dispose();
            // Entries 0 and 1 of the raw strip array were never filled, hence the null check.
            foreach (Bitmap bmp in BMP_Batches_RAW)
                if (bmp != null)
                    bmp.Dispose();
            orig_RAW.Dispose();
            BMP_RAW.Dispose();
            BMP.Dispose();
            BMP_Batches = null;
            blobCounter = null;
            BS = null;
            // This forces a full collection after large bitmaps and arrays are dropped. The masks,
            // BMP and the RAW clones are disposed above.
            System.GC.Collect();
            // Waiting for finalizers after the collection lets native bitmap memory queued for
            // release be freed before ApplyFilter returns.
            System.GC.WaitForPendingFinalizers();
            #endregion Memory Management
        }

        /// <summary>
        /// Builds the masks from the shared BMP and BMP_Batches fields, so it can only run while
        /// ApplyFilter's bitmaps exist. Each MFL_X rectangle is copied from strip 2 into the bottom
        /// mask unless UP_InTopBatch is true when an intersecting UP rectangle is found, in which
        /// case it goes to the top mask. Any exception is swallowed, so a failure adds no output
        /// keys; the finally block releases the writer and graphics objects but not the mask
        /// bitmaps.
        /// </summary>
        public void GenerateTopBottomBitmaps_NEW(ref Rectangle[] MFL_X_Rects, ref Rectangle[] MFL_Y_Rects, ref Rectangle[] UP_Rects, ref BlobStatistics.StatisticsOfBlobs MFL_X_Stats, ref BlobStatistics.StatisticsOfBlobs MFL_Y_Stats, ref Dictionary<string, double[,]> previousData)
        {
            StreamWriter outfile = null;
            Graphics G_TopMask = null;
            Graphics G_BottomMask = null;
            try
            {
                bool UP_InTopBatch = false;
                BMP_Top_Mask = new Bitmap(64, BMP.Height);
                BMP_Bottom_Mask = new Bitmap(64, BMP.Height);
                Rectangle[] MFL;
                G_TopMask = Graphics.FromImage(BMP_Top_Mask);
                G_BottomMask = Graphics.FromImage(BMP_Bottom_Mask);
                G_TopMask.FillRectangle(Brushes.Black, new Rectangle(0, 0, BMP_Top_Mask.Width, BMP_Top_Mask.Height));
                G_BottomMask.FillRectangle(Brushes.Black, new Rectangle(0, 0, BMP_Bottom_Mask.Width, BMP_Bottom_Mask.Height));
                outfile = new StreamWriter("Stats.txt", true);
                outfile.WriteLine();
                outfile.WriteLine("MFLLoop   Diff_Max    Diff_Min   Diff_UP         Diff_MFL        Diff_Ratio      isTop");
                MFL = MFL_X_Rects;
                foreach (Rectangle MFL_Rect in MFL)
                {
                    UP_InTopBatch = false;
                    foreach (Rectangle UP_Rect in UP_Rects)
                    {
                        if (MFL_Rect.IntersectsWith(UP_Rect))
                        {
                            if (UP_InTopBatch)
                            {
                                // Using the same rectangle as source and destination copies the
                                // blob's own pixels, so only pixels set in the thresholded strip
                                // become non-zero in the mask.
                                G_TopMask.DrawImage(BMP_Batches[2], MFL_Rect, MFL_Rect, GraphicsUnit.Pixel);
                                break;
                            }
                        }
                    }
                    if (!UP_InTopBatch)
                    {                        
                        G_BottomMask.DrawImage(BMP_Batches[2], MFL_Rect, MFL_Rect, GraphicsUnit.Pixel);
                    }
                }


                // Adds the three output keys; if any already exists, the empty handler below hides
                // the exception.
                CreateTopBottomMask(ref previousData, ref BMP_Top_Mask, ref BMP_Bottom_Mask, 1, 2);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (outfile != null)
                    outfile.Dispose();
                if (G_TopMask != null)
                    G_TopMask.Dispose();
                if (G_BottomMask != null)
                    G_BottomMask.Dispose();
            }
        }


        /// <summary>
        /// This function will determine whether a defect occurs at the top in the IR (MFL_X) batch or the bottom in the UP / MFL_Z (otherwise known as UP) batch
        /// </summary>
        /// <param name="MFLStats">It needs a stats object of the MFL_X batch</param>
        /// <param name="UPStats">It needs a stats object of the UP Batch</param>
        /// <param name="MFLBlobLoop">Says which blob to examine out of the MFL_X</param>
        /// <param name="UPBlobLoop">Says which blob to examine out of the UP Batch</param>
        /// <param name="outfile">Output file that each check is written to</param>
        private bool IsTop(ref BlobStatistics.StatisticsOfBlobs MFLStats, ref BlobStatistics.StatisticsOfBlobs UPStats, ref int MFLBlobLoop, ref int UPBlobLoop, ref StreamWriter outfile)
        {
            //Get the Difference in Values
            double diff1 = UPStats.Blob[UPBlobLoop].Max.Val - MFLStats.Blob[MFLBlobLoop].Max.Val;
            double diff2 = UPStats.Blob[UPBlobLoop].Min.Val - MFLStats.Blob[MFLBlobLoop].Min.Val;
            double top, bottom, ratio;
            // top and bottom are twice the sum of each blob's Max and Min values; they and their
            // ratio are only logged, and the decision rests on diff1 alone.
            top = (UPStats.Blob[UPBlobLoop].Max.Val + UPStats.Blob[UPBlobLoop].Min.Val) * 2;
            bottom = (MFLStats.Blob[MFLBlobLoop].Max.Val + MFLStats.Blob[MFLBlobLoop].Min.Val) * 2;
            // A zero MFL sum returns false before the division, and no row is written for that
            // blob.
            if (bottom == 0)
                return false;
            ratio = top / bottom;
            bool isTop;
            // A blob counts as top when the maxima differ by at most TopBottomRatio_Diff_Max in
            // either direction; with a limit of 10, maxima 50 and 58 give 8 and true, while 50 and
            // 62 give 12 and false.
            if (Math.Abs(diff1) > TBSettings.TopBottomRatio_Diff_Max)
                isTop = false;
            else
                isTop = true;
            outfile.WriteLine(MFLBlobLoop.ToString() + "  \t  " + Math.Round(diff1, 2).ToString() + "  \t  " + Math.Round(diff2, 2).ToString() + "  \t  " + Math.Round(top, 2).ToString() + "  \t  " + Math.Round(bottom, 2).ToString() + "  \t  " + Math.Round(ratio, 2).ToString() + "  \t  " + isTop.ToString());
            return isTop;
        }



        /// <summary>
        /// Classifies each rectangle by reading the blob's Max.Raw on the Y calibration twice, once
        /// on the top scale and once on the bottom scale, and comparing both with the top-scale
        /// reading of the brightest starsBmp pixel inside the same rectangle. It then fills the
        /// rectangle white in gTop or gBottom. starsBmp must be 8 bits per pixel and cover every
        /// rectangle, since one byte per pixel is read by row offset.
        /// </summary>
        public void GenerateTopBottomBitmaps(ref Rectangle[] MFL_Rects, ref BlobStatistics.StatisticsOfBlobs MFLStats, ref StreamWriter OutputDebug, ref Graphics gTop, ref Graphics gBottom, Bitmap starsBmp)
        {
            bool isTop = false;

            Rectangle rect;
            rect = new Rectangle(0, 0, starsBmp.Width, starsBmp.Height);
            // The bytes are copied out and the bitmap is unlocked at once; the loop works on the
            // managed copy only.
            BitmapData starsBmpData = starsBmp.LockBits(rect, ImageLockMode.ReadOnly, starsBmp.PixelFormat);
            byte[] starsBuffer = new byte[starsBmpData.Stride * starsBmp.Height];
            Marshal.Copy(starsBmpData.Scan0, starsBuffer, 0, starsBuffer.Length);
            starsBmp.UnlockBits(starsBmpData);

            OutputDebug.WriteLine("MFLStats.Blob[YBlobLoop].X\tMFLStats.Blob[YBlobLoop].Y\tMFLStats.Blob[YBlobLoop].Max.Raw\tstars\tMflTop\tMflBot\tStars\tIsTopDefect");
            for (int MFLLoop = 0; MFLLoop < MFL_Rects.Length; MFLLoop++)
            {
                int max = 0;
                // Rectangle coordinates are strip-local, which matches starsBmp because it is
                // itself a single 64-column strip.
                for (int r = MFL_Rects[MFLLoop].Y; r < MFL_Rects[MFLLoop].Y + MFL_Rects[MFLLoop].Height; ++r)
                {
                    var rowOffset = r * starsBmpData.Stride;
                    for (int c = MFL_Rects[MFLLoop].X; c < MFL_Rects[MFLLoop].X + MFL_Rects[MFLLoop].Width; ++c)
                    {
                        // max starts at 0, so a rectangle over all-zero pixels gives pct3 = 0 and
                        // the blob goes to the bottom mask.
                        max = Math.Max(max, starsBuffer[rowOffset + c]);
                    }
                }

                double pct1, pct2;
                pct1 = CalculatePercentage(MFLStats.Blob[MFLLoop].Max.Raw, Batch.Y, true);
                pct2 = CalculatePercentage(MFLStats.Blob[MFLLoop].Max.Raw, Batch.Y, false);
                double pct3 = CalculatePercentage(max, Batch.UP, true);

                isTop = false;
                // Example: pct1 = 0.6 and pct2 = 0.4. With pct3 = 0.35, that is at least 0.3, so
                // the blob is top. With pct3 = 0.25, the next branch gives d1 = 2.4 and d2 = 1.6,
                // and 1.4 is farther from 1 than 0.6, so the blob is bottom.
                if (pct3 >= 0.5 * pct1)
                {
                    isTop = true;
                }
                else if (pct3 > 0.15)
                {
                    double d1 = pct1 / pct3;
                    double d2 = pct2 / pct3;
                    isTop = Math.Abs(d1 - 1) < Math.Abs(d2 - 1);
                }

                OutputDebug.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", MFLStats.Blob[MFLLoop].X, MFLStats.Blob[MFLLoop].Y, MFLStats.Blob[MFLLoop].Max.Raw, max, pct1, pct2, pct3, isTop);

                if (isTop)
                {
                    // White sets every byte of the pixel to 255, which CreateTopBottomMask reads
                    // as a marked pixel.
                    gTop.FillRectangle(Brushes.White, MFL_Rects[MFLLoop]);
                }
                else
                {
                    gBottom.FillRectangle(Brushes.White, MFL_Rects[MFLLoop]);
                }
            }

        }

        /// <summary>
        /// Reads both masks as raw bytes. For each marked pixel it maps the input value at the same
        /// row and at column batch * 64 + column onto 0 to 100 with CalculatePercentage, using the
        /// bottom peaks where the bottom mask is set and the top peaks otherwise. Results go into
        /// three new 256-column arrays; unmarked cells and all columns outside the chosen strip
        /// stay zero. The row loop runs over the input's row count, so the masks must be at least
        /// that tall, and Add throws if any of the three keys already exists.
        /// </summary>
        public void CreateTopBottomMask(ref Dictionary<string, double[,]> previousData, ref Bitmap bmpTopMask, ref Bitmap bmpBottomMask, double BottomDefectIncreaseFactor, int batch)
        {
            double map;

            int topPixel;
            int bottomPixel;
            double[,] retValBoth = new double[previousData[_inputNameData].GetLength(0), 256];
            double[,] retValTop = new double[previousData[_inputNameData].GetLength(0), 256];
            double[,] retValBottom = new double[previousData[_inputNameData].GetLength(0), 256];

            Rectangle bmpRect = new Rectangle(0, 0, bmpTopMask.Width, bmpTopMask.Height);
            BitmapData topBmpData = bmpTopMask.LockBits(bmpRect, ImageLockMode.ReadOnly, bmpTopMask.PixelFormat);
            BitmapData bottomBmpData = bmpBottomMask.LockBits(bmpRect, ImageLockMode.ReadOnly, bmpBottomMask.PixelFormat);
            IntPtr topPtr = topBmpData.Scan0;
            IntPtr bottomPtr = bottomBmpData.Scan0;

            // Row offsets later use the top mask's stride for both arrays, so the two masks need
            // the same size and pixel format.
            int topBytes = Math.Abs(topBmpData.Stride) * bmpTopMask.Height;
            int bottomBytes = Math.Abs(bottomBmpData.Stride) * bmpBottomMask.Height;
            byte[] topValues = new byte[topBytes];
            byte[] bottomValues = new byte[bottomBytes];

            // Copy the RGB values into the array from the unmanaged memory location
            // pointed to by 'ptr'.
            Marshal.Copy(topPtr, topValues, 0, topBytes);
            Marshal.Copy(bottomPtr, bottomValues, 0, bottomBytes);

            // Example: batch 2 gives offset 128, so mask column 5 reads and writes data column
            // 133.
            int lookupOffset = batch * 64;
                        
            Batch setEntryRefersTo = Batch.Z;
            // An unlisted batch number falls back to the Y peaks but keeps its own column offset.
            switch (batch)
            {
                case 0:
                    setEntryRefersTo = Batch.Z;
                    break;
                case 1:
                    setEntryRefersTo = Batch.X;
                    break;
                case 2:
                    setEntryRefersTo = Batch.Y;
                    break;
                case 3:
                    setEntryRefersTo = Batch.UP;
                    break;
                default:
                    setEntryRefersTo = Batch.Y;
                    break;
            }
            for (int row = 0; row < retValBoth.GetLength(0); ++row)
            {
                var rowOffset = topBmpData.Stride * row;
                for (int column = 0; column < 64; ++column)
                {
                    // column << 2 steps four bytes per 32-bit pixel; the first byte is the blue
                    // channel in GDI+ memory order, 255 for a white fill and 0 for black.
                    topPixel = topValues[rowOffset + (column << 2)];
                    bottomPixel = bottomValues[rowOffset + (column << 2)];

                    // Bottom is tested first, so a pixel marked in both masks counts as bottom and
                    // never reaches TOP.
                    if (bottomPixel > 0)
                    {
                        map = CalculatePercentage(previousData[_inputNameData][row, column + lookupOffset], setEntryRefersTo, false);
                        // Example: a map of 0.5 stores 50 in both TOPBOTTOM and BOTTOM.
                        retValBoth[row, lookupOffset + column] = map * 100;
                        retValBottom[row, lookupOffset + column] = map * 100;
                    }
                    else if (topPixel > 0)
                    {
                        map = CalculatePercentage(previousData[_inputNameData][row, column + lookupOffset], setEntryRefersTo, true);
                        retValBoth[row, lookupOffset + column] = map * 100;
                        retValTop[row, lookupOffset + column] = map * 100;
                    }
                }
            }
            bmpBottomMask.UnlockBits(bottomBmpData);
            bmpTopMask.UnlockBits(topBmpData);

            // Add throws on an existing key, so this can run only once per dictionary.
            previousData.Add("TOPBOTTOM", retValBoth);
            previousData.Add("TOP", retValTop);
            previousData.Add("BOTTOM", retValBottom);
            topBmpData = null;
            bottomBmpData = null;
            retValBoth = null;
            topValues = null;
            bottomValues = null;

        }

        /// <summary>
        /// Maps source onto 0 to 1 piecewise-linearly through four peaks from PeaksList[(int)set],
        /// at indices 0 to 3 for top and 4 to 7 for bottom. Each segment between successive peaks
        /// adds 0.2, so the fourth peak maps to 0.8; above it the last segment is extrapolated,
        /// then clamped at 1. Example with peaks 10, 20, 40, 80 and source 30: the loop passes 10
        /// and 20 (preceding 0.4, lower 20), stops at 40, and returns 0.2 * 10 / 20 + 0.4 = 0.5.
        /// Source 100 gives 0.2 * 60 / 40 + 0.6 = 0.9. The result rises with source only when the
        /// peaks rise.
        /// </summary>
        private double CalculatePercentage(double source, Batch set, bool isTop)
        {
            // Return zero for any y reading that is zero
            if (source == 0)
                return 0.0;

            double retVal = 0.0;
            double lower = 0.0;
            double peak = 0.0;
            double precedingPeaksValue = 0.0;
            int w = 0;
            // w = 4 switches to the second group of four peaks.
            if (!isTop)
                w = 4;

            for (int i = 0; i < 4; i++)
            {
                peak = Configuration.PeaksList[(int)set][i + w];
                // i == 3 makes the last peak's segment handle every source above it.
                if ((source < peak) || (i == 3))
                {
                    retVal = (source - lower) / (peak - lower);
                    retVal = 0.2 * retVal + precedingPeaksValue;
                    break;
                }
                precedingPeaksValue = (i + 1) * 0.2;
                lower = peak;
            }

            if (retVal > 1)
                retVal = 1;
            // Negative sources give negative ratios, which are clamped to 0 here.
            if (retVal < 0)
                retVal = 0;
            return retVal;
        }



        /// <summary>
        /// Copies the input value itself, not a percentage, for each marked pixel into columns 128
        /// to 191 of a new 256-column array stored under TOP; Add throws if TOP already exists.
        /// </summary>
        public void CreateTopMask(ref Dictionary<string, double[,]> previousData, ref Bitmap BMP_Top_Mask)
        {
            int Pixel;
            double[,] retValTop = new double[previousData[_inputNameData].GetLength(0), 256];
            int budge = 2;
            for (int Row = 0; Row < retValTop.GetLength(0); Row++)
            {
                for (int Column = 0; Column < 64; Column++)
                {
                    // The byte cast keeps the low byte of the packed ARGB value, which is the blue
                    // channel; any non-zero blue counts as marked.
                    Pixel = (byte)BMP_Top_Mask.GetPixel(Column, Row).ToArgb();
                    if (Pixel > 0)
                    {
                        retValTop[Row, budge * 64 + Column] = previousData[_inputNameData][Row, Column + budge * 64];
                    }
                }
            }
            previousData.Add("TOP", retValTop);
            retValTop = null;
        }

        /// <summary>
        /// Works like CreateTopMask, but scales each copied value by BottomDefectIncreaseFactor and
        /// stores the result under BOTTOM.
        /// </summary>
        public void CreateBottomMask(ref Dictionary<string, double[,]> previousData, ref Bitmap BMP_Bottom_Mask, double BottomDefectIncreaseFactor)
        {
            int Pixel;
            double[,] retValBottom = new double[previousData[_inputNameData].GetLength(0), 256];
            retValBottom = new double[previousData[_inputNameData].GetLength(0), 256];
            int budge = 2;
            for (int Row = 0; Row < retValBottom.GetLength(0); Row++)
            {
                for (int Column = 0; Column < 64; Column++)
                {
                    Pixel = (byte)BMP_Bottom_Mask.GetPixel(Column, Row).ToArgb();
                    if (Pixel > 0)
                    {
                        retValBottom[Row, budge * 64 + Column] = previousData[_inputNameData][Row, Column + budge * 64] * BottomDefectIncreaseFactor;
                    }
                }
            }
            previousData.Add("BOTTOM", retValBottom);
            retValBottom = null;
        }
                
        public void GenerateStructure()
        {
        }

        public void GenerateStructure(Int32 sourceLength, Int32 sourceWidth)
        {
        }

        /// <summary>
        /// Builds an 8-bit indexed bitmap with one pixel per array cell, array rows as image rows.
        /// The single Marshal.Copy writes width * height bytes back to back, which matches the
        /// locked buffer only when the stride equals the width, as it does for a width of 256 (a
        /// multiple of four).
        /// </summary>
        public Bitmap MakeImage(double[,] previousData)
        {
            PixelFormat pixelFormat = PixelFormat.Format8bppIndexed;
            int width = previousData.GetLength(1);
            long ScanHeight = previousData.GetLength(0);

            int BPP = 1;


            byte[] RawData = new byte[width * ScanHeight];

            BPP = 1;

            Normalise(ref previousData, ref RawData, BPP, width, (int)ScanHeight);

            Bitmap retVal = new Bitmap(width, (int)ScanHeight, pixelFormat);
            System.Drawing.Imaging.BitmapData bmpData = retVal.LockBits(new Rectangle(0, 0, retVal.Width, retVal.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, retVal.PixelFormat);
            System.Runtime.InteropServices.Marshal.Copy(RawData, 0, bmpData.Scan0, retVal.Width * retVal.Height * BPP);
            retVal.UnlockBits(bmpData);
            bmpData = null;

            RawData = null;
            return retVal;
        }

        /// <summary>
        /// Each value is cast to byte with no scaling, so the fraction is dropped and inputs are
        /// expected in 0 to 255. Rows are written in order with BytesPerPixel copies per cell, so
        /// RawData must hold ScanWidth * ScanHeight * BytesPerPixel bytes.
        /// </summary>
        private void Normalise(ref double[,] inputData, ref byte[] RawData, Int32 BytesPerPixel, Int32 ScanWidth, Int32 ScanHeight)
        {

            Int32 r = 0;
            long c = 0;
            Int32 i = 0;
            Int32 b = 0;

            c = 0;

            while (c < ScanHeight)
            {
                r = 0;
                while (r < ScanWidth)
                {
                    b = 0;
                    while (b < BytesPerPixel)
                    {

                        RawData[i] = (byte)(inputData[c, r]);
                        i += 1;
                        b += 1;
                    }
                    r += 1;
                }
                c += 1;
            }
        }

        /// <summary>
        /// Must run before ApplyFilter for masks to be produced; a null peaks argument puts
        /// ApplyFilter back into pass-through mode.
        /// </summary>
        public void SetCalibrationPeaks(MilaBex.FileFormats.FMTank.ConfigDetails peaks, TopBottomSetting TB)
        {
            Configuration = peaks;
            TBSettings = TB;
        }

        #region IGpuFilter Members

        /// <summary>
        /// The GPU path does no detection: it stores the input texture itself under BOTTOM, and Add
        /// throws if BOTTOM already exists.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            previousDataGpu.Add("BOTTOM", previousDataGpu[_inputNameData]);
        }
        #endregion
    }
}
