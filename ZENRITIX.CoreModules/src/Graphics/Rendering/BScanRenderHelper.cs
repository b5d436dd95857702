/*
 * Builds B-scan images along a line drawn across the layout. GeneratePrimaryScanList walks the
 * line point by point with Bresenham's algorithm, asks the layout's scan manager for the primary
 * scan under each point, and orders the results from the line's start to its end.
 * RegenerateBitmapData reads one A-scan buffer per listed point from that scan's data file.
 * GenerateBitmapData and CopyLine then map each sample byte through the gradient loaded at
 * construction into one RGBA column. The resulting bytes can be wrapped in a WPF WriteableBitmap
 * or uploaded as a GPU texture.
 */
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.ViewModels;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using System.Runtime.InteropServices;
using ZENRITIX.CoreModules.Utils;

namespace ZENRITIX.CoreModules.Graphics.Rendering
{
    public class BScanRenderHelper
    {
        /// <summary>
        /// At 96 DPI, WPF device-independent units map one to one onto pixels.
        /// </summary>
        const int IMAGE_DPI = 96;
        const float GRADIENT_SIZE = 2048.0f;

        private GradientData bscanGradient;

        public BScanRenderHelper()
        {
            // The gradient is read once here through the file manager service, so construction
            // depends on that service and the gradient settings file.
            LoadGradient();
        }

        private void LoadGradient()
        {
            IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();

            string gradientPath = Path.Combine(fileManager.GradientsPath, "BScanGradient.FixedColourSettings");

            ColorSettings settings = new ColorSettings();
            settings.Load(gradientPath);
            bscanGradient = GradientData.FromSettings(settings);
        }

        static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        public List<ScanData> GeneratePrimaryScanList(BScan bscan, LayoutRenderer layoutRenderer)
        {
            List<ScanData> result = new List<ScanData>();

            // Configure Bresenham line algorithm
            int x0 = (int)bscan.StartX;
            // Start and end Y are negated before the walk; the reversal test after the loop is
            // written for this sign.
            int y0 = -(int)bscan.StartY;
            int x1 = (int)bscan.EndX;
            int y1 = -(int)bscan.EndY;

            // A steep line swaps X and Y so the loop steps along the longer axis and emits one
            // point per unit of it; the second swap makes the loop run in ascending X.
            bool steep = (System.Math.Abs(y1 - y0) > System.Math.Abs(x1 - x0));
            if (steep)
            {
                Swap<int>(ref x0, ref y0);
                Swap<int>(ref x1, ref y1);
            }
            if (x0 > x1)
            {
                Swap<int>(ref x0, ref x1);
                Swap<int>(ref y0, ref y1);
            }

            int dX = (x1 - x0);
            int dY = System.Math.Abs(y1 - y0);
            // Example: start (0,0) and end (4,2) give y1 = -2, dX 4, dY 2, error 2 and ystep -1;
            // the loop emits (0,0), (1,0), (2,-1), (3,-1), (4,-2), one point per X with both ends
            // included.
            int error = dX / 2;
            int ystep = (y0 < y1) ? 1 : -1;
            int y = y0;

            // Execute Bresenham line algorithm and caputre coordinate of "primary" scans.
            for (int x = x0; x <= x1; x++)
            {
                if (steep)
                {
                    // Swapped back, so the scan manager always receives the point in negated-Y
                    // space rather than the swapped space.
                    AddScanAtPoint(result, layoutRenderer, y, x);
                }
                else
                {
                    AddScanAtPoint(result, layoutRenderer, x, y);
                }

                error -= dY;
                if (error < 0)
                {
                    y += ystep;
                    error += dX;
                }
            }

            // The Bresenham Line algorithm will ALWAYS build a line from left to right. 
            // In order to set the img source we want to reverse the order of the primary
            // scans based on the drawn direction (Start/End defined by the Active row).
            bool flipX = bscan.StartX > bscan.EndX;
            bool flipY = bscan.EndY > bscan.StartY;
            double xDistance = System.Math.Abs(bscan.EndX - bscan.StartX);
            double yDistance = System.Math.Abs(bscan.EndY - bscan.StartY);

            // The walk ran in ascending X, or in ascending negated Y when steep. A mostly
            // horizontal line is reversed whenever StartX > EndX. Otherwise the line is reversed
            // whenever EndY > StartY, because the larger Y is the smaller negated Y, so the walk
            // started at the End point.
            if (xDistance > yDistance)
            {
                if ((flipX && !flipY) || (flipX && flipY))
                {
                    result.Reverse();
                }
            }
            else
            {
                if ((flipX && flipY) || (!flipX && flipY))
                {
                    result.Reverse();
                }
            }

            return result;
        }

        public void AddScanAtPoint(List<ScanData> result, LayoutRenderer layoutRenderer, int x, int y)
        {         
            float dataValue;
            System.Windows.Point dataPosition;
            // The compositor's current blend mode is passed along with the point. info may be null
            // where no scan covers the point; RegenerateBitmapData skips such entries, leaving
            // their columns empty.
            var info = layoutRenderer.ScanManager.GetPrimaryScanAtPoint(x, y, layoutRenderer.ScanCompositor.BlendMode, out dataValue, out dataPosition);

            ScanData data = new ScanData
            {
                ScanLayoutInfo = info,
                DataPosition = dataPosition,
                DataValue = dataValue,
            };

            result.Add(data);
        }

        public BScanDataResult RegenerateBitmapData(BScan bscan, List<ScanData> primaryScanList)
        {
            // Calculate width
            int imageWidth = primaryScanList.Count;

            // Query for primary scan data
            Dictionary<int, byte[]> ascanData = new Dictionary<int, byte[]>();
            IFileManagerService fileManager = ServiceManager.GetService<IFileManagerService>();

            // The last scan and its reader are cached, so a run of points with the same ScanId
            // queries the database and creates a reader only once.
            Scan lastDbScan = null;
            IAScanDataReader lastReader = null;
            int sampleRate = 0;
            bool noData = true;

            for (int i = 0; i < imageWidth; i++)
            {
                ScanData scanData = primaryScanList[i];
                ScanLayoutInfo info = scanData.ScanLayoutInfo;

                if (info == null)
                    continue;

                if (lastDbScan == null || lastDbScan.Id != info.ScanId)
                {
                    using (ScanController controller = new ScanController())
                    {
                        lastDbScan = controller.GetScan(info.ScanId);
                        // A scan without a device gets a null reader, so its points add no column
                        // data.
                        if (lastDbScan.DeviceId != null)
                            lastReader = AScanHelper.GetDataReader(lastDbScan.DeviceId.Value);
                        else
                            lastReader = null;
                    }
                }

                if (lastReader != null && !string.IsNullOrWhiteSpace(lastDbScan.AScanId))
                {
                    noData = false;
                    string filePath = fileManager.GetAScanPath(lastDbScan);

                    int padding = 0;
                    // When either filter cutoff is set, a padding of 25 is passed to the reader.
                    if (lastDbScan.LowPassFilterCutoff != 0 || lastDbScan.HighPassFilterCutoff != 0)
                    {
                        padding = 25;
                    }

                    var buffer = lastReader.GetAscanBuffer(filePath, scanData.DataPosition, (int)lastDbScan.DataWidth, padding);
                    byte[] lineData = new byte[buffer.Length];
                    // Only the first Length bytes of the underlying array are copied, so each line
                    // holds exactly the returned data length.
                    System.Array.Copy(buffer.GetBuffer(), lineData, buffer.Length);

                    ascanData.Add(i, lineData);
                    // Overwritten on every read, so the result carries the sample rate of the last
                    // scan that produced data.
                    sampleRate = lastReader.AScanDataHeader.SampleRate;
                }
            }

            // Find longest ascan line
            int maxLength = 1;
            // maxLength starts at 1, so an image with no data still gets a height of 1.
            foreach (byte[] buffer in ascanData.Values)
            {
                if (buffer.Length > maxLength)
                    maxLength = buffer.Length;
            }

            // We always use a single pixel line to display B/D scans in the UI (vertical for B, horizontal for D)
            // So the width (count of scans from primary scan list) is used for the width of the output image.
            // And the height will be the longest ascan line (depth data)

            // RGBA values
            byte[] bitmapData = new byte[imageWidth * maxLength * 4];

            GenerateBitmapData(imageWidth, bitmapData, ascanData);

            BScanDataResult result = new BScanDataResult
            {
                BitmapData = bitmapData,
                BitmapWidth = imageWidth,
                BitmapHeight = maxLength,
                SampleRate = sampleRate,
                NoData = noData
            };

            return result;
        }

        private void GenerateBitmapData(int imageWidth, byte[] bitmapData, Dictionary<int, byte[]> ascanData)
        {
            for (int x = 0; x < imageWidth; x++)
            {
                // Columns without A-scan data stay all zero, which is transparent black in BGRA.
                if (ascanData.ContainsKey(x))
                {
                    byte[] buffer = ascanData[x];
                    CopyLine(x, imageWidth, bitmapData, buffer, bscanGradient);
                }
            }
        }

        private void CopyLine(int x, int imageWidth, byte[] bitmapData, byte[] lineData, GradientData gradientData)
        {
            for (int y = 0; y < lineData.Length; y++)
            {
                // Row-major layout with four bytes per pixel: sample y of column x lands in row y.
                // Lines shorter than maxLength leave the rows below them zero.
                int idx = (imageWidth * y + x) * 4;
                // Maps a byte 0..255 onto the 2048-entry gradient. For example, 128 gives
                // 128*2048/256 = 1024, so srcIdx is 4096, and 255 gives 2040, so srcIdx is 8160.
                // The float is truncated before it is scaled by four bytes per entry.
                int srcIdx = (int)(lineData[y] * GRADIENT_SIZE / 256.0f) * 4;

                bitmapData[idx] = gradientData.TextureData[srcIdx];
                bitmapData[idx + 1] = gradientData.TextureData[srcIdx + 1];
                bitmapData[idx + 2] = gradientData.TextureData[srcIdx + 2];
                bitmapData[idx + 3] = gradientData.TextureData[srcIdx + 3];
            }
        }

        public WriteableBitmap GenerateWriteableBitmap(int width, int height, byte[] bitmapData)
        {
            WriteableBitmap bitmap = null;

            // Returns null when either size is zero or no data is given; otherwise bitmapData must
            // hold width*height*4 bytes in BGRA order, as RegenerateBitmapData produces.
            if (width != 0 && height != 0 && bitmapData != null)
            {
                bitmap = new WriteableBitmap(width, height, IMAGE_DPI, IMAGE_DPI, PixelFormats.Bgra32, null);
                bitmap.Lock();
                Marshal.Copy(bitmapData, 0, bitmap.BackBuffer, bitmapData.Length);
                bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
                bitmap.Unlock();
            }

            return bitmap;
        }

        public Texture2D GenerateTexture(LayoutRenderer layoutRenderer, int width, int height, byte[] bitmapData)
        {
            // Single mip level with default usage; SetData uploads the same BGRA bytes that the
            // WPF path uses.
            Texture2D tex = Texture2D.New(layoutRenderer.GraphicsDevice, width, height, SharpDX.Toolkit.Graphics.PixelFormat.B8G8R8A8.UNorm,
                                    TextureFlags.ShaderResource, 1, SharpDX.Direct3D11.ResourceUsage.Default);
            tex.SetData(bitmapData);
            return tex;
        }
    }
}
