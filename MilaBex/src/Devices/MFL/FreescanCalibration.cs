/*
 * Holds one calibration record: a raw scan buffer with the scanner settings, filter sandbox,
 * thresholds, coating and thickness that go with it. Serialization packs every field, in one fixed
 * order, into a single FastSerializer byte array under the key "data", and the serialization
 * constructor reads them back in that same order. GetDxY turns the raw scan into differences
 * between rows three apart, and GetSideViewY and GetYImage both build on it. GetOldCal turns the
 * record into an MFLScannerCalibration with a fixed peak table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FastSerializer.Serialization;
using MilaBex.SignalProcessing;

namespace MilaBex.Devices.MFL
{
    [Serializable]
    public class FreescanCalibration : ISerializable
    {
        /// <summary>
        /// Read by GetDxY as consecutive 320-byte rows.
        /// </summary>
        public byte[] Scan;
        /// <summary>
        /// Set at construction; the serialization constructor replaces it only when the date reads
        /// back.
        /// </summary>
        public DateTime CalDate = DateTime.Now;

        #region Settings

        public MFLConfig Config;
        public decimal Coating;
        public decimal Thickness;
        public int MFLiThreshold;
        public int ReportingThreshold;
        public MilaBex.SignalProcessing.FilterSandbox Sandbox;

        #endregion

        public string Name;

        public FreescanCalibration() { }

        /// <summary>
        /// Reads fields in exactly the order GetObjectData writes them; reordering either side
        /// misaligns every later field.
        /// </summary>
        public FreescanCalibration(SerializationInfo info, StreamingContext context)
        {
            SerializationReader sr = new SerializationReader((byte[])info.GetValue("data", typeof(byte[])));

            Scan = (byte[])sr.ReadObject();
            Config = (MFLConfig)sr.ReadObject();
            Sandbox = (FilterSandbox)sr.ReadObject();
            MFLiThreshold = sr.ReadInt32();
            ReportingThreshold = sr.ReadInt32();
            Coating = sr.ReadDecimal();
            Thickness = sr.ReadDecimal();
            Name = sr.ReadString();
            // Any failure reading the trailing date is swallowed, leaving CalDate at its
            // construction time; all other fields are read before this.
            try
            {
                CalDate = sr.ReadDateTime();
            } catch (Exception) {; }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationWriter sw = new SerializationWriter();

            sw.WriteObject(Scan);
            sw.WriteObject(Config);
            sw.WriteObject(Sandbox);
            sw.Write(MFLiThreshold);
            sw.Write(ReportingThreshold);
            sw.Write(Coating);
            sw.Write(Thickness);
            sw.Write(Name);
            sw.Write(CalDate);
            info.AddValue("data", sw.ToArray());
        }

        /// <summary>
        /// Takes the 64-byte block at offset 192 of each 320-byte row and returns, per row, its
        /// absolute difference from the block three rows earlier.
        /// </summary>
        public List<byte[]> GetDxY()
        {
            var newlist = new List<byte[]>();
            var queue = new Queue<byte[]>();
            int currentRow = 000;
            for (int i = 0; i < Scan.Length; i += 320 /* 320 bytes per row */)
            {
                byte[] thisRow = Scan.SubArray(i + 192, 64);
                // Output starts once three rows are queued: row 3 is compared with row 0, row 4
                // with row 1, and so on, so the result has three fewer rows than the scan, or none
                // below four.
                if (queue.Count > 2)
                {
                    byte[] column = new byte[64];
                    byte[] queued = queue.Dequeue();
                    for (int o = 0; o < thisRow.Length; o++)
                    {
                        // A difference of two bytes lies in 0–255, so the cast back to byte never
                        // wraps; 40 and 200 give 160.
                        column[o] = (byte)Math.Abs(thisRow[o] - queued[o]);
                    }
                    newlist.Add(column);
                    currentRow++;
                }
                queue.Enqueue(thisRow);
            }

            return newlist;
        }

        /// <summary>
        /// One value per difference row: the largest of its 64 differences.
        /// </summary>
        public byte[] GetSideViewY()
        {
            List<byte[]> columns = GetDxY();
            byte[] newArray = new byte[columns.Count];
            for (int i = 0; i < columns.Count; i++)
            {
                newArray[i] = columns[i].Max();
            }

            return newArray;
        }

        /// <summary>
        /// Copies thickness, coating, name and config, and fills four identical peak tables with
        /// 10/20/30/40 for top and bottom, leaving all positions 0; with that table GetPercentage
        /// maps a raw 25 to 0.5.
        /// </summary>
        public MFLScannerCalibration GetOldCal()
        {
            MFLScannerCalibration cal = new MFLScannerCalibration();

            cal.Thickness = (double)Thickness;
            cal.Coating = (double)Coating;
            cal.Name = this.Name;

            cal.CalibrationPeaksList = new MFLCalibrationPeaks[4];
            for (int i = 0; i < cal.CalibrationPeaksList.Length; i++)
            {
                cal.CalibrationPeaksList[i] = new MFLCalibrationPeaks();
                cal.CalibrationPeaksList[i].BottomPeak20Value = 10;
                cal.CalibrationPeaksList[i].BottomPeak40Value = 20;
                cal.CalibrationPeaksList[i].BottomPeak60Value = 30;
                cal.CalibrationPeaksList[i].BottomPeak80Value = 40;
                cal.CalibrationPeaksList[i].TopPeak20Value = 10;
                cal.CalibrationPeaksList[i].TopPeak40Value = 20;
                cal.CalibrationPeaksList[i].TopPeak60Value = 30;
                cal.CalibrationPeaksList[i].TopPeak80Value = 40;
            }

            cal.ScannerConfiguration = Config;
            return cal;
        }

        public System.Drawing.Bitmap GetYImage()
        {
            var newlist = GetDxY();

            // One pixel row per difference row, 64 pixels wide, each byte being a palette index.
            System.Drawing.Bitmap Image = new System.Drawing.Bitmap(64, Math.Max(1, newlist.Count), System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            System.Drawing.Rectangle ImageLock = new System.Drawing.Rectangle(0, 0, Image.Width, Image.Height);

            System.Drawing.Imaging.BitmapData BitmapData = Image.LockBits(ImageLock, System.Drawing.Imaging.ImageLockMode.ReadWrite, Image.PixelFormat);

            // Rows are written at i × 64, which matches the stride because 64 one-byte pixels are
            // already a multiple of 4; a width not divisible by 4 would pad rows and shift them.
            byte[] values = new byte[BitmapData.Stride * BitmapData.Height];
            for (int i = 0; i < newlist.Count; i++)
            {
                int i_times_bytesPerLine = i * 64;
                for (int j = 0; j < 64; j++)
                {
                    // The first four pixel rows all repeat difference row 3, or the last row when
                    // there are fewer; later rows map one to one.
                    values[i_times_bytesPerLine + j] = newlist[i > 3 ? i : Math.Min(3, newlist.Count - 1)][j];
                }
            }

            // The copy must happen while the bits are locked, before UnlockBits.
            System.Runtime.InteropServices.Marshal.Copy(values, 0, BitmapData.Scan0, values.Length);

            Image.UnlockBits(BitmapData);

            // The bitmap's palette is filled with Jet and assigned back, so difference 0 shows as
            // Jet's first entry and 255 as its last.
            Image.Palette = CustomPalette.Jet(Image.Palette, 255);

            return Image;
        }
    }
}
