/*
 * Stores the raw signal levels that map to 0.2, 0.4, 0.6 and 0.8 of wall loss, separately for top
 * and bottom, and converts a raw peak into a fraction by linear interpolation between them.
 * GetPercentage chooses the top or bottom table and mirrors negative signals; each Calculate
 * method splits the signal range into five segments worth 0.2 each. The scratch fields offset,
 * val, p1 and p2 are shared by both calculations, overwritten on every call and also serialized.
 * Serialization stores a version number and then a fixed field order, which the constructor reads
 * only for V1.
 */
using FastSerializer.Serialization;
using MilaBex.FileFormats.FMTank;
using System;
using System.Runtime.Serialization;

namespace MilaBex.Devices.MFL
{
    [Serializable]
    public class MFLCalibrationPeaks : ISerializable
    {
        /// <summary>
        /// Starts at FileFormat.Version; GetObjectData writes whatever this holds, and the
        /// serialization constructor replaces it with the stored number.
        /// </summary>
        public FileFormatVersion FileFormatVersion = FileFormat.Version;
        /// <summary>
        /// Position fields only travel through serialization; the calculations read only the Value
        /// fields.
        /// </summary>
        public int TopPeak20Position;
        public int TopPeak20Value;
        public int TopPeak40Position;
        public int TopPeak40Value;
        public int TopPeak60Position;
        public int TopPeak60Value;
        public int TopPeak80Position;
        public int TopPeak80Value;
        public int BottomPeak20Position;
        public int BottomPeak20Value;
        public int BottomPeak40Position;
        public int BottomPeak40Value;
        public int BottomPeak60Position;
        public int BottomPeak60Value;
        public int BottomPeak80Position;
        public int BottomPeak80Value;

        /// <summary>
        /// Scratch state of the most recent calculation; each Calculate call resets all four before
        /// use.
        /// </summary>
        float offset;
        double val;
        float p1;
        float p2;

        public MFLCalibrationPeaks() { }

        /// <summary>
        /// Only a stored version equal to V1 restores the peaks; any other number leaves every peak
        /// and scratch field at zero, and the V1 reads must follow the write order in GetObjectData
        /// exactly.
        /// </summary>
        protected MFLCalibrationPeaks(SerializationInfo info, StreamingContext context)
        {
            #region FastSerializer
            SerializationReader sr = new SerializationReader((byte[])info.GetValue("data", typeof(byte[])));

            FileFormatVersion = (FileFormatVersion)sr.ReadInt32();
            switch (FileFormatVersion)
            {
                case FileFormatVersion.V1:
                    TopPeak20Position = sr.ReadInt32();
                    TopPeak20Value = sr.ReadInt32();
                    TopPeak40Position = sr.ReadInt32();
                    TopPeak40Value = sr.ReadInt32();
                    TopPeak60Position = sr.ReadInt32();
                    TopPeak60Value = sr.ReadInt32();
                    TopPeak80Position = sr.ReadInt32();
                    TopPeak80Value = sr.ReadInt32();
                    BottomPeak20Position = sr.ReadInt32();
                    BottomPeak20Value = sr.ReadInt32();
                    BottomPeak40Position = sr.ReadInt32();
                    BottomPeak40Value = sr.ReadInt32();
                    BottomPeak60Position = sr.ReadInt32();
                    BottomPeak60Value = sr.ReadInt32();
                    BottomPeak80Position = sr.ReadInt32();
                    BottomPeak80Value = sr.ReadInt32();
                    // The float scratch fields travel as doubles and are narrowed back to float
                    // here.
                    offset = (float)sr.ReadDouble();
                    p1 = (float)sr.ReadDouble();
                    p2 = (float)sr.ReadDouble();
                    val = sr.ReadDouble();
                    break;
                default:
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Always writes the full V1 field layout after the version number, whatever that number
        /// is.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            #region FastSerializer
            SerializationWriter sw = new SerializationWriter();
            sw.Write((int)FileFormatVersion);
            sw.Write(TopPeak20Position);
            sw.Write(TopPeak20Value);
            sw.Write(TopPeak40Position);
            sw.Write(TopPeak40Value);
            sw.Write(TopPeak60Position);
            sw.Write(TopPeak60Value);
            sw.Write(TopPeak80Position);
            sw.Write(TopPeak80Value);
            sw.Write(BottomPeak20Position);
            sw.Write(BottomPeak20Value);
            sw.Write(BottomPeak40Position);
            sw.Write(BottomPeak40Value);
            sw.Write(BottomPeak60Position);
            sw.Write(BottomPeak60Value);
            sw.Write(BottomPeak80Position);
            sw.Write(BottomPeak80Value);
            sw.Write((double)offset);
            sw.Write((double)p1);
            sw.Write((double)p2);
            sw.Write(val);
            info.AddValue("data", sw.ToArray());
            #endregion
        }

        /// <summary>
        /// Negative signals are converted by magnitude and the sign put back, so with the
        /// 10/20/30/40 table a top source of −25 gives −0.5 and +25 gives 0.5.
        /// </summary>
        public double GetPercentage(double source, bool top)
        {
            if (source < 0)
            {
                if (top)
                {
                    return CalculateTopPercentage(source * -1) * -1;
                }
                else
                {
                    return CalculateBottomPercentage(source * -1) * -1;
                }
            }
            else
            {
                if (top)
                {
                    return CalculateTopPercentage(source);
                }
                else
                {
                    return CalculateBottomPercentage(source);
                }
            }
        }

        private int CalculateRawFromPercentage(int percent, bool top)
        {
            if (percent >= 100)
            {
                return 255;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Finds the segment between calibration values that holds the source and interpolates
        /// inside it, each segment spanning 0.2, so the 20 value maps to 0.2 and the 80 value to
        /// 0.8. The values must rise strictly from 20 to 80, since equal neighbours make p2 − p1
        /// zero.
        /// </summary>
        private double CalculateTopPercentage(double source)
        {
            val = 0;
            p1 = 0;
            p2 = 0;
            offset = 0;

            //Find the segment
            if (source < TopPeak20Value)
            {
                // Below the 20 value the segment starts at 0, so with a 20 value of 10 a source of
                // 5 gives 0.1.
                p1 = 0;
                p2 = TopPeak20Value;
            }
            else if (source >= TopPeak20Value && source < TopPeak40Value)
            {
                p1 = TopPeak20Value;
                p2 = TopPeak40Value;
                offset = 0.2f;
            }
            else if (source >= TopPeak40Value && source < TopPeak60Value)
            {
                p1 = TopPeak40Value;
                p2 = TopPeak60Value;
                offset = 0.4f;
            }
            else if (source >= TopPeak60Value && source < TopPeak80Value)
            {
                p1 = TopPeak60Value;
                p2 = TopPeak80Value;
                offset = 0.6f;
            }
            else if (source >= TopPeak80Value)
            {
                p1 = TopPeak80Value;
                // Above the 80 value the last segment borrows the 60–80 spacing and has no upper
                // edge: with values 30 and 40, a source of 45 gives 0.9 and 60 gives 1.2.
                p2 = TopPeak80Value + (TopPeak80Value - TopPeak60Value);
                offset = 0.8f;
            }

            // Position in the segment, scaled to 0.2 and lifted by the segment's offset: source 25
            // between 20 and 30 gives 0.5 × 0.2 + 0.4 = 0.5.
            val = (source - p1) / (p2 - p1);
            val *= 20 / 100f;
            val += offset;

            if (val > 100) { val = 100; }
            if (val < 0) { val = 0; }

            return val;
        }

        /// <summary>
        /// Same interpolation as CalculateTopPercentage, using the bottom table and the same shared
        /// scratch fields.
        /// </summary>
        private double CalculateBottomPercentage(double source)
        {
            val = 0;
            p1 = 0;
            p2 = 0;
            offset = 0;

            //Find the segment
            if (source < BottomPeak20Value)
            {
                p1 = 0;
                p2 = BottomPeak20Value;
            }
            else if (source >= BottomPeak20Value && source < BottomPeak40Value)
            {
                p1 = BottomPeak20Value;
                p2 = BottomPeak40Value;
                offset = 0.2f;
            }
            else if (source >= BottomPeak40Value && source < BottomPeak60Value)
            {
                p1 = BottomPeak40Value;
                p2 = BottomPeak60Value;
                offset = 0.4f;
            }
            else if (source >= BottomPeak60Value && source < BottomPeak80Value)
            {
                p1 = BottomPeak60Value;
                p2 = BottomPeak80Value;
                offset = 0.6f;
            }
            else if (source >= BottomPeak80Value)
            {
                p1 = BottomPeak80Value;
                // Open-ended like the top table, extrapolated from the bottom 60–80 spacing.
                p2 = BottomPeak80Value + (BottomPeak80Value - BottomPeak60Value);
                offset = 0.8f;
            }

            val = (source - p1) / (p2 - p1);
            val *= 20 / 100f;
            val += offset;

            if (val > 100) { val = 100; }
            if (val < 0) { val = 0; }

            return val;
        }
    }
}
