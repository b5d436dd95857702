using Antlr4.StringTemplate;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using MilaBex.AForgeHelper;
using AForge.Imaging;
using AForge.Imaging.Filters;
using System.Windows.Forms;
using MilaBex.FileFormats;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Filter used to run blob detection on input data
    /// </summary>
    public class BlobDetectionOrganic : IFilter, INeedsCalibrationFilter
    {
        private FileFormats.FMTank.ConfigDetails configuration = null;
        private TopBottomSetting topBottomThresholding;
        /// <summary>
        /// Cached WatershedPixels
        /// </summary>
        public List<WatershedPixel> WatershedPixels { get; set; }

        /// <summary>
        /// Cached WatershedMin
        /// </summary>
        public Dictionary<int, WatershedPixel> WaterShedMin { get; set; }

        /// <summary>
        /// Per-set multipliers applied to the lowest calibration peak to get thresholds; four
        /// entries are needed because four peak sets are read.
        /// </summary>
        double[] _ThresholdAdjust = new double[] { 0.7, 0.7, 0.7, 0.7 };
        string _inputName;
        /// <summary>
        /// Initalizes BlobDetectionOrganic filter
        /// </summary>
        public BlobDetectionOrganic() { }

        /// <summary>
        /// Initalizes BlobDetectionOrganic filter
        /// </summary>
        /// <param name="inputNameData">Input data array</param>
        /// <param name="thresholdAdjust">Adjusts threshold of blob booleans</param>
        public BlobDetectionOrganic(string inputNameData, double[] thresholdAdjust)
        {
            _inputName = inputNameData;
            _ThresholdAdjust = thresholdAdjust;
        }

        /// <summary>
        /// Function used by BlobDetectionOrganic to process bitmaps
        /// </summary>
        public void RunBlobDetection(ref System.Drawing.Bitmap mflIBmp, ref System.Drawing.Bitmap starsBmp, out System.Drawing.Bitmap topBmp, out System.Drawing.Bitmap botBmp, out System.Drawing.Bitmap topbotBmp)
        {
            // Without calibration no thresholds or lookup tables exist, so all three outputs are
            // null and callers must check for that.
            if (this.configuration == null)
            {
                botBmp = null;
                topBmp = null;
                topbotBmp = null;
                return;
            }

            Stopwatch w = new Stopwatch();
            string nowTime = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss.000-");

            //Dilate
            Dilatation d = new Dilatation(new short[,]
                {
                    {-1, -1, 1, -1, -1},
                    {-1, -1, 1, -1, -1},
                    {-1, -1, 1, -1, -1},
                    {-1, -1, 1, -1, -1},
                    {-1, -1, 1, -1, -1}
                });

            d.ApplyInPlace(starsBmp);
            Rectangle rect = new Rectangle(0, 0, mflIBmp.Width, mflIBmp.Height);
            System.Drawing.Imaging.BitmapData mflIBmpdata = mflIBmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, mflIBmp.PixelFormat);

            byte[] mflIBmpArrayBytes = new byte[mflIBmpdata.Stride * mflIBmpdata.Height];
            // The MFL bytes are copied before watershed modifies mflIBmp in place, so the later
            // flat-spot test compares against the pre-segmentation values.
            System.Runtime.InteropServices.Marshal.Copy(mflIBmpdata.Scan0, mflIBmpArrayBytes, 0, mflIBmpArrayBytes.Length);
            mflIBmp.UnlockBits(mflIBmpdata);

            // Threshold combined stars bitmap. 

            int[] topbotThreshold = new int[4];
            if (this.configuration != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    //Thresholding uses the lowest valid first peak of the top and bottom settings in the calibration file
                    int minVal = int.MaxValue;
                    // Index j*4 reads the first peak of the top set (0) and the bottom set (4);
                    // peaks outside 1..255 cannot be a byte threshold and are skipped.
                    for (int j = 0; j < 2; j++)
                        if (configuration.PeaksList[i][j * 4] > 0 && configuration.PeaksList[i][j * 4] < 256)
                            minVal = Math.Min(minVal, configuration.PeaksList[i][j * 4]);
                    // If neither peak is valid, minVal stays int.MaxValue and the product
                    // overflows the int cast.
                    topbotThreshold[i] = (int)(minVal * _ThresholdAdjust[i]);
                }
            }


            w.Restart();
            //Separates MFL/Stars bitmaps into top and bottom binary bitmaps.


            //Hard coded tuning parameters for counting labels (3rd bitmap)
            WatershedGrayscale wsg = new WatershedGrayscale();
            wsg.NumberOfNeighbours = 8;
            wsg.NoiseThreshold = 10;
            // The image is inverted around the watershed, so the ignore level is 255 minus the
            // threshold; only set 2 is used here.
            wsg.IgnoreLevel = 255 - topbotThreshold[2];
            Invert inv = new Invert();
            FiltersSequence seq = new FiltersSequence();
            seq.Add(inv);
            seq.Add(wsg);
            seq.Add(inv);
            seq.Apply(mflIBmp).Dispose();

            w.Stop();
            w.Restart();


            Console.WriteLine(wsg.LabelCount);

            // Pixels whose labels fall under the ignore level are dropped before the top/bottom
            // classification.
            var ignoreLabels = wsg.IgnoreLabel;
            var labelmap = new Dictionary<int, int>();

            var pixelmap = wsg.PixelMap;
            var wpix = (from pix
                        in pixelmap
                        where !ignoreLabels.Contains(pix.Label)
                        select pix).ToList();

            WatershedPixels = wpix;
            WaterShedMin = wsg.WaterShedMin;
            w.Stop();

            if (this.configuration == null)
            {
                botBmp = null;
                topBmp = null;
                topbotBmp = null;
                return;
            }
            //Calculates the max star value in each white part of the binary bitmaps
            byte[] topStarBrightness = configuration.GetLookup(2, true);
            byte[] botStarBrightness = configuration.GetLookup(2, false);
            //Brightness values reflective of the calibration and the fitting of the actual correlation. 

            // Ugly correlation between star Value and depth recorded in aforge as MBD or DDB / OPT
            byte[] topthreshold = configuration.GetLookup(3, true);


            

            System.Drawing.Imaging.BitmapData starsBmpdata = starsBmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, starsBmp.PixelFormat);
            byte[] starsBmpdataArrayBytes = new byte[starsBmpdata.Stride * starsBmpdata.Height];
            System.Runtime.InteropServices.Marshal.Copy(starsBmpdata.Scan0, starsBmpdataArrayBytes, 0, starsBmpdataArrayBytes.Length);
            starsBmp.UnlockBits(starsBmpdata);


            w.Restart();
            for (int j = 0; j < wpix.Count; j++)
            {
                // Star brightness under each watershed pixel passes through the lookup from table
                // 3, and each label keeps its maximum.
                int pkvalue = topthreshold[starsBmpdataArrayBytes[wpix[j].Y * starsBmpdata.Stride + wpix[j].X]];
                //Add max top value to dictionary

                if (labelmap.ContainsKey(wpix[j].Label))
                {
                    labelmap[wpix[j].Label] = Math.Max(labelmap[wpix[j].Label], pkvalue);
                }
                else
                {
                    labelmap.Add(wpix[j].Label, pkvalue);
                }



            }
            w.Stop();

            w.Restart();

            Dictionary<int, bool> peakvalues = new Dictionary<int, bool>();
            //iterator through dictionary assigned individual watershed blob to top or bottom if its max value falls below a threshold of the calibrated max.
            foreach (KeyValuePair<int, int> label in labelmap)
            {
                bool topvalue = true;

                // If under the flat spot, never top. 
                if (wsg.WaterShedMin.ContainsKey(label.Key))
                {

                    // Watershed heights are on the inverted image, so 255 minus height restores
                    // the original MFL level of the blob minimum.
                    int colorheight = 255 - wsg.WaterShedMin[label.Key].Height;

                    // A zero entry in the brightness table makes this division give infinity or
                    // NaN; NaN is never greater than the threshold and falls to bottom.
                    float topfactor = ((float)label.Value) / topStarBrightness[colorheight];


                    float thresholdtop = 0.5f;

                    // Utilizes different pressure for noise floor of the light image. 
                    if (colorheight < 25)
                        thresholdtop = 0.4f;

                    // Labels with no watershed minimum keep the default and count as top.
                    topvalue = topfactor > thresholdtop;

                }

                // Labels that satisfy above threshold are added
                peakvalues.Add(label.Key, topvalue);
            }
            w.Stop();

            w.Restart();
            //Struture splits into to a top binary bitmap and bottom binary bitmap for outputting
            topBmp = new Bitmap(64, mflIBmp.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            botBmp = new Bitmap(64, mflIBmp.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            topBmp.Palette = CustomPalette.Gray(topBmp.Palette, 255);
            botBmp.Palette = CustomPalette.Gray(botBmp.Palette, 255);
            System.Drawing.Imaging.BitmapData topBmpdata = topBmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, topBmp.PixelFormat);
            System.Drawing.Imaging.BitmapData botBmpdata = botBmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, botBmp.PixelFormat);
            byte[] topBmpArrayBytes = new byte[topBmpdata.Stride * topBmp.Height];
            byte[] botBmpArrayBytes = new byte[botBmpdata.Stride * botBmp.Height];

            Dictionary<int, int> flatspot = new Dictionary<int, int>();
            foreach (KeyValuePair<int, WatershedPixel> blob in wsg.WaterShedMin)
            {
                // Example: a minimum height of 55 gives 0.625*(255-55) = 125; pixels of that label
                // below 125 in the original MFL are left black.
                flatspot.Add(blob.Key, (int)(0.625f * (255 - blob.Value.Height)));
            }


            int wVal = 0;
            foreach (WatershedPixel pix in wsg.PixelMap)
            {
                if (peakvalues.ContainsKey(pix.Label))
                {
                    // Stride is shared because both outputs and the MFL image are 8bpp bitmaps of
                    // the same size.
                    wVal = (pix.Y * topBmpdata.Stride) + pix.X;

                    if (flatspot.ContainsKey(pix.Label) && mflIBmpArrayBytes[wVal] < flatspot[pix.Label])
                        continue;

                    if (peakvalues[pix.Label])
                    {
                        topBmpArrayBytes[wVal] = topStarBrightness[mflIBmpArrayBytes[wVal]];
                    }
                    else
                    {
                        botBmpArrayBytes[wVal] = botStarBrightness[mflIBmpArrayBytes[wVal]];
                    }
                }
            }
            w.Stop();

            w.Restart();
            Marshal.Copy(topBmpArrayBytes, 0, topBmpdata.Scan0, topBmpArrayBytes.Length);
            Marshal.Copy(botBmpArrayBytes, 0, botBmpdata.Scan0, botBmpArrayBytes.Length);
            topBmp.UnlockBits(topBmpdata);
            botBmp.UnlockBits(botBmpdata);

            Merge channel = new Merge(topBmp);
            // Merge keeps the brighter of the two per pixel; top and bottom never both write one
            // pixel, so this combines them.
            topbotBmp = channel.Apply(botBmp);
            topbotBmp.Palette = CustomPalette.Gray(topbotBmp.Palette, 255);


            w.Stop();
        }

        /// <summary>
        /// Applies the blobdetection filter, requires calibration peaks, assumes the input data for mflStarsFilter is 64 frames (one batch)
        /// </summary>
        /// <param name="previousData"></param>
        /// <param name="batches"></param>
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            //if configuration is null return MFL and stars in top bottom and top bottom
            if (this.configuration == null && !previousData.ContainsKey("TOP"))
            {
                // Without calibration the outputs alias the input array, not copies; later writes
                // to one change all.
                previousData.Add("TOP", previousData[_inputName]);
                previousData.Add("TOPBOTTOM", previousData[_inputName]);
                previousData.Add("BOTTOM", previousData[_inputName]);
            }

            // The clone guarantees the conversions below do not touch the stored input.
            double[,] currentData = (double[,])previousData[_inputName].Clone();
            Bitmap mflBmp = DataToImage(ref currentData, 2);
            Bitmap starsBmp = DataToImage(ref currentData, 3);

            //Segment the MFL and Star images into top and bottom Bitmaps

            

            double[,] topdata = new double[currentData.GetLength(0), currentData.GetLength(1)];
            double[,] botdata = new double[currentData.GetLength(0), currentData.GetLength(1)];
            double[,] topbotdata = new double[currentData.GetLength(0), currentData.GetLength(1)];

            Bitmap topBmp, botBmp, topbotBmp;

            // When configuration is null the outputs come back null and the method returns here,
            // so the stars fallback below is never reached.
            RunBlobDetection(ref mflBmp, ref starsBmp, out topBmp, out botBmp, out topbotBmp);
            mflBmp.Dispose();

            //If for some reason we didn't get anything back from the RunBlobdetection, we exit from this filter. 
            if (topBmp == null || botBmp == null || topbotBmp == null)
            {
                starsBmp.Dispose();
                return;
            }

            ImageToData(topBmp, ref topdata, 2);
            ImageToData(botBmp, ref botdata, 2);
            ImageToData(topbotBmp, ref topbotdata, 2);
            //This is the case where there is no calibration peak structure. In this case we just keep the top bottom batch the the original stars data
            //This batch is not normalized it will just contain 0's and a constant.

            //If configurations are available, the third batch is calibrated to 100%, otherwise it contains the star data. 
            if (configuration == null)
            {
                ImageToData(starsBmp, ref topbotdata, 3);
            }
            starsBmp.Dispose();
            topBmp.Dispose();
            botBmp.Dispose();
            topbotBmp.Dispose();


            // Dictionary.Add throws if these keys already exist, as when ApplyFilter runs twice on
            // one dictionary.
            previousData.Add("TOP", topdata);
            previousData.Add("BOTTOM", botdata);
            previousData.Add("TOPBOTTOM", topbotdata);
        }

        /// <summary>
        /// No Structure required
        /// </summary>
        public void GenerateStructure() { }

        /// <summary>
        /// Standard Filter
        /// </summary>
        public void GenerateStructure(int sourceLength, int sourceWidth) { }

        /// <summary>
        /// Used by the manager class to send the filter configuration structure (it cant use dictionaries directly) 
        /// </summary>
        /// <param name="peaks"></param>
        public void SetCalibrationPeaks(FileFormats.FMTank.ConfigDetails peaks, TopBottomSetting TopBottomThresholding)
        {
            configuration = peaks;
            topBottomThresholding = TopBottomThresholding;
        }

        /// <summary>
        /// Generates bitmaps based off of input data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="batch"></param>
        /// <returns></returns>
        private Bitmap DataToImage(ref double[,] data, int batch)
        {
            Bitmap image = new Bitmap(64, data.GetLength(0), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            image.Palette = CustomPalette.Gray(image.Palette, 255);
            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            System.Drawing.Imaging.BitmapData bmpdata = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, image.PixelFormat);
            IntPtr ptr = bmpdata.Scan0;
            byte[] pixdata = new byte[bmpdata.Stride * bmpdata.Height];
            int pix = 0;
            // Batch n occupies columns 64*n to 64*n+63; batch 2 is MFL and batch 3 is stars, so
            // the input needs at least 256 columns.
            int batchStart = 64 * batch;
            for (int row = 0; row < data.GetLength(0); row++)
            {
                for (int batchIndex = 0; batchIndex < 64; batchIndex++)
                {
                    // Values are clamped to 0..255 before the byte cast, and fractions are
                    // truncated.
                    byte byteVal = (byte)Math.Min(Math.Max(0d, data[row, batchIndex + batchStart]), 255);
                    pixdata[pix++] = byteVal;
                }
            }

            Marshal.Copy(pixdata, 0, bmpdata.Scan0, pixdata.Length);
            image.UnlockBits(bmpdata);

            return image;
        }

        /// <summary>
        /// Converts a bitmap into data
        /// </summary>
        /// <param name="image"></param>
        /// <param name="data"></param>
        /// <param name="batch"></param>
        private void ImageToData(Bitmap image, ref double[,] data, int batch)
        {
            // Non-indexed results, such as the Merge output, are reduced to their red channel to
            // get 8bpp data.
            Bitmap source = image;
            if (image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                ExtractChannel filter = new ExtractChannel(AForge.Imaging.RGB.R);
                image = filter.Apply(image);
            }
            Rectangle rect = new Rectangle(0, 0, 64, image.Height);
            System.Drawing.Imaging.BitmapData bmpdata = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, image.PixelFormat);
            IntPtr ptr = bmpdata.Scan0;
            byte[] pixdata = new byte[bmpdata.Stride * bmpdata.Height];
            System.Runtime.InteropServices.Marshal.Copy(ptr, pixdata, 0, pixdata.Length);

            for (int i = 0; i < pixdata.Length; i++)
            {
                // Row and column come from the stride, so if stride exceeds 64 the padding bytes
                // land in columns beyond the batch.
                int row =  i / bmpdata.Stride;
                int batchIndex = i % bmpdata.Stride;
                data[row, batchIndex + 64 * batch] = pixdata[i];
            }

            image.UnlockBits(bmpdata);
            if (image != source)
                image.Dispose();
        }

    }
}
