/*
 * Keeps one scanner calibration record, persisted through ISerializable as a single byte array
 * with a version tag in front. The record holds raw and filtered scans from a forward and a
 * reverse pass, per-bank reference peaks, palettes, auto-bias offsets and the scanner
 * configuration. AddScanData splits raw bytes into header and data rows using
 * ScannerConfiguration, and GenerateAutoBiasData averages the top rows. GeneratePeaks reduces the
 * filtered scans to per-row maxima over four 64-column banks and picks up to four peaks per side.
 * GetPeaks turns CalibrationPeaksList into lookup rows, appends one row interpolated from blob
 * sizes in images rendered from the filtered scans, and caches the result in _peaks. Palette
 * builders and threshold recommendations read CalibrationPeaksList, so it must be filled first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using AForge.Imaging;
using AForge.Imaging.Filters;
using FastSerializer.Serialization;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;

namespace MilaBex.Devices.MFL
{
    /// <summary>
    /// Because the class implements ISerializable, the formatter calls GetObjectData when saving
    /// and the (SerializationInfo, StreamingContext) constructor when loading, instead of copying
    /// fields by reflection. A new field is therefore only persisted if both methods write and read
    /// it at the same position.
    /// </summary>
    [Serializable]
    public class MFLScannerCalibration : ISerializable
    {
        /// <summary>
        /// Written as the first int of the payload, and used by the deserializing constructor to
        /// choose the V1 or V2 layout. Fresh objects start at V2, while a loaded object keeps
        /// whatever tag was read.
        /// </summary>
        public FileFormatVersion FileFormatVersion = FileFormatVersion.V2;
        /// <summary>
        /// One offset per sensor column, filled by GenerateAutoBiasData as a column mean minus 128.
        /// It is round-tripped as a single int array without a separate count.
        /// </summary>
        public int[] AutoBias;
        /// <summary>
        /// One peak set per bank. GeneratePeaks fills four entries, and GetPeaks and the public
        /// CalculateRecommendedThreshold index entries 2 and 3 directly, so those callers need at
        /// least four. The palette builders emit one palette per entry. A null array is written as
        /// a count of -1.
        /// </summary>
        public MFLCalibrationPeaks[] CalibrationPeaksList;
        public double Coating;
        /// <summary>
        /// Only the V2 layout stores this value, so records read as V1 keep the V2 default.
        /// AddScanData checks it to decide whether the reverse-pass rows are flipped.
        /// </summary>
        public CalibrationType CalType = CalibrationType.V2;
        /// <summary>
        /// Palettes built by GenerateColourScheme, one per CalibrationPeaksList entry, with 256
        /// colours each. The writer stores every palette at the length of the first one, so all
        /// palettes are expected to share one length.
        /// </summary>
        public System.Collections.Generic.List<System.Drawing.Color[]> ColourArray;
        /// <summary>
        /// Same shape and length rule as ColourArray, built by GenerateRawColourScheme. A V2 read
        /// always leaves it non-null; when zero palettes or a null was stored, it comes back as an
        /// empty list.
        /// </summary>
        public System.Collections.Generic.List<System.Drawing.Color[]> GreyScaleArray;
        /// <summary>
        /// Filtered top-pass rows, one int array per scan step. Within this class it is only
        /// assigned when a stored record is read back. GeneratePeaks, GetCalibrationImage, GetPeaks
        /// and the threshold methods read it, and the rendered images skip its first 64 columns.
        /// </summary>
        public System.Collections.Generic.List<int[]> TopFilteredScan;
        /// <summary>
        /// Reverse-pass counterpart of TopFilteredScan. If either list is null, GetPeaks returns
        /// the bank rows only, without the interpolated row.
        /// </summary>
        public System.Collections.Generic.List<int[]> BottomFilteredScan;
        /// <summary>
        /// Forward-pass data rows built by AddScanData, each NoOfBatches × BatchSize[0] values with
        /// one value per raw byte. GenerateAutoBiasData averages these rows.
        /// </summary>
        public System.Collections.Generic.List<int[]> TopScan;
        /// <summary>
        /// The first batch of each forward-pass record, BatchSize[0] values long, kept at the same
        /// index as its data row in TopScan.
        /// </summary>
        public System.Collections.Generic.List<int[]> TopScanHeaders;
        /// <summary>
        /// Per-bank side-view maxima written by GeneratePeaks: one array per bank, with one value
        /// per filtered row. The list is replaced on every GeneratePeaks call.
        /// </summary>
        public System.Collections.Generic.List<int[]> GraphValuesTop;
        public System.Collections.Generic.List<int[]> GraphValuesBottom;
        public string Name;
        public double Thickness = 6;
        /// <summary>
        /// Reverse-pass rows from AddScanData. When CalType is V2 they are reversed after loading,
        /// together with BottomScanHeaders.
        /// </summary>
        public System.Collections.Generic.List<int[]> BottomScan;
        public System.Collections.Generic.List<int[]> BottomScanHeaders;
        /// <summary>
        /// Supplies NoOfBatches and BatchSize[0], which AddScanData and GenerateAutoBiasData need;
        /// both return false while it is null. GetObjectData calls ToBytes on it without a check,
        /// so it must be set before the object is saved.
        /// </summary>
        public MFLConfig ScannerConfiguration;
        public string SoftwareVersion;
        /// <summary>
        /// Cache for GetPeaks. It is assigned only after a full computation and nothing here clears
        /// it. Changes to CalibrationPeaksList or the filtered scans after the first full GetPeaks
        /// call are therefore not seen by later calls.
        /// </summary>
        private System.Collections.Generic.List<int[]> _peaks;

        /// <summary>
        /// Creates an empty calibration. The field initialisers set FileFormatVersion and CalType
        /// to V2 and Thickness to 6; every list and array stays null until AddScanData,
        /// GeneratePeaks or the setters fill it.
        /// </summary>
        public MFLScannerCalibration()
        {
        }

        // Needed to deserialize peaks from the PRB
        public MFLScannerCalibration(SerializationInfo info, StreamingContext context)
        {
            // The whole record arrives as one byte array under the "data" key that GetObjectData
            // stored. SerializationReader consumes it strictly in sequence, so every read below
            // must match a write in GetObjectData in both type and order.
            var data = (byte[])info.GetValue("data", typeof(byte[]));
            var reader = new SerializationReader(data);
            // Field initialisers have already run before this body, so a tag that matches neither
            // case leaves the object with its defaults and nulls.
            FileFormatVersion = (FileFormatVersion)reader.ReadInt32();
            switch (FileFormatVersion)
            {

                // V1 layout: each list is preceded by its count, with -1 meaning null. A colour
                // block holds a palette length only when its count is not negative, and a count of
                // zero gives an empty list rather than null. This layout has no CalType.
                case FileFormatVersion.V1:
                    {
                        AutoBias = reader.ReadInt32Array();
                        var count = reader.ReadInt32();
                        // A count of -1 leaves CalibrationPeaksList null, and 0 gives an empty
                        // array.
                        if (count >= 0)
                        {
                            CalibrationPeaksList = new MFLCalibrationPeaks[count];
                            for (var i = 0; i < count; i++)
                            {
                                // Each peak set is read back as a self-describing object through
                                // ReadObject, matching WriteObject in GetObjectData.
                                CalibrationPeaksList[i] = (MFLCalibrationPeaks)reader.ReadObject();
                            }
                        }
                        Coating = reader.ReadDouble();

                        // Colour block: the palette count, then (only for a non-negative count)
                        // one palette length shared by all palettes, then one int array per
                        // palette.
                        var noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            var count1 = reader.ReadInt32();
                            ColourArray = new System.Collections.Generic.List<System.Drawing.Color[]>();
                            for (var i = 0; i < noOfColours; i++)
                            {
                                var temp = new System.Drawing.Color[count1];
                                var argbs = reader.ReadInt32Array();
                                for (var j = 0; j < count1; j++)
                                {
                                    // Unpacks an ARGB int as produced by Color.ToArgb: bits 24–31
                                    // are alpha, 16–23 red, 8–15 green and 0–7 blue. For example
                                    // 0x80102030 gives A=128, R=16, G=32, B=48. Masking after the
                                    // arithmetic shift keeps each component within 0–255 even when
                                    // the sign bit is set.
                                    temp[j] = System.Drawing.Color.FromArgb((argbs[j] >> 24) & 0xFF, (argbs[j] >> 16) & 0xFF, (argbs[j] >> 8) & 0xFF, argbs[j] & 0xFF);
                                }
                                ColourArray.Add(temp);
                            }
                        }

                        var noOfGreyScaleColours = reader.ReadInt32();
                        if (noOfGreyScaleColours >= 0)
                        {
                            var count1 = reader.ReadInt32();
                            GreyScaleArray = new System.Collections.Generic.List<System.Drawing.Color[]>();
                            for (var i = 0; i < noOfGreyScaleColours; i++)
                            {
                                var temp = new System.Drawing.Color[count1];
                                var argbs = reader.ReadInt32Array();
                                for (var j = 0; j < count1; j++)
                                {
                                    temp[j] = System.Drawing.Color.FromArgb((argbs[j] >> 24) & 0xFF, (argbs[j] >> 16) & 0xFF, (argbs[j] >> 8) & 0xFF, argbs[j] & 0xFF);
                                }
                                GreyScaleArray.Add(temp);
                            }
                        }
                        // The remaining lists use the same count-then-arrays pattern in a fixed
                        // order: TopFilteredScan, BottomFilteredScan, TopScan, TopScanHeaders,
                        // GraphValuesTop, GraphValuesBottom, then Name, then BottomScan and
                        // BottomScanHeaders. The colour count variable is reused for each count.
                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            TopFilteredScan = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                                TopFilteredScan.Add(reader.ReadInt32Array());
                        }

                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            BottomFilteredScan = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                            {
                                BottomFilteredScan.Add(reader.ReadInt32Array());
                            }
                        }

                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            TopScan = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                            {
                                TopScan.Add(reader.ReadInt32Array());
                            }
                        }

                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            TopScanHeaders = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                            {
                                TopScanHeaders.Add(reader.ReadInt32Array());
                            }
                        }

                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            GraphValuesTop = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                            {
                                GraphValuesTop.Add(reader.ReadInt32Array());
                            }
                        }

                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            GraphValuesBottom = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                            {
                                GraphValuesBottom.Add(reader.ReadInt32Array());
                            }
                        }
                        Name = reader.ReadString();

                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            BottomScan = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                                BottomScan.Add(reader.ReadInt32Array());
                        }

                        noOfColours = reader.ReadInt32();
                        if (noOfColours >= 0)
                        {
                            BottomScanHeaders = new System.Collections.Generic.List<int[]>();
                            for (var i = 0; i < noOfColours; i++)
                                BottomScanHeaders.Add(reader.ReadInt32Array());
                        }

                        // The configuration is nested as its own byte array and decoded by
                        // MFLConfig.FromBytes, mirroring the ToBytes call in GetObjectData.
                        var configData = reader.ReadByteArray();
                        ScannerConfiguration = MFLConfig.FromBytes(configData);

                        SoftwareVersion = reader.ReadString();
                        // Thickness is the last V1 field, so a V1 record leaves CalType at its V2
                        // default.
                        Thickness = reader.ReadDouble();
                    }
                    break;

                // V2 layout, the one GetObjectData writes. The palette length follows the count
                // unconditionally, and GreyScaleArray is always created. The int-array lists are
                // only created for a count above zero, so both 0 and -1 leave them null. CalType
                // closes the record.
                case FileFormatVersion.V2:

                    AutoBias = reader.ReadInt32Array();
                    {
                        var count = reader.ReadInt32();
                        // With -1 the array stays null and the loop below runs zero times, so no
                        // element is accessed.
                        if (count >= 0)
                            CalibrationPeaksList = new MFLCalibrationPeaks[count];
                        for (var i = 0; i < count; i++)
                            CalibrationPeaksList[i] = (MFLCalibrationPeaks)reader.ReadObject();

                        Coating = reader.ReadDouble();

                        {
                            var noOfColours = reader.ReadInt32();
                            // Read before the sign test because the writer always emits two ints
                            // here, -1 and -1 for a null list.
                            var count1 = reader.ReadInt32();
                            if (noOfColours >= 0)
                            {
                                ColourArray = new System.Collections.Generic.List<System.Drawing.Color[]>();
                                for (var i = 0; i < noOfColours; i++)
                                {
                                    var temp = new System.Drawing.Color[count1];
                                    var argbs = reader.ReadInt32Array();
                                    for (var j = 0; j < count1; j++)
                                    {
                                        temp[j] = System.Drawing.Color.FromArgb((argbs[j] >> 24) & 0xFF, (argbs[j] >> 16) & 0xFF, (argbs[j] >> 8) & 0xFF, argbs[j] & 0xFF);
                                    }
                                    ColourArray.Add(temp);
                                }
                            }

                            // The greyscale block has the same two-int header as the colour block,
                            // but palettes are only read for a count above zero.
                            var noOfGreyScaleColours = reader.ReadInt32();
                            var greyScaleHeight = reader.ReadInt32();
                            // Created before the count test, so a stored null (-1) and a stored
                            // empty list both come back as an empty list.
                            GreyScaleArray = new System.Collections.Generic.List<System.Drawing.Color[]>();

                            if (noOfGreyScaleColours > 0)
                            {
                                for (var i = 0; i < noOfGreyScaleColours; i++)
                                {
                                    var colour = new System.Drawing.Color[greyScaleHeight];
                                    var argbs = reader.ReadInt32Array();
                                    for (var j = 0; j < greyScaleHeight; j++)
                                        colour[j] = System.Drawing.Color.FromArgb((argbs[j] >> 24) & 0xFF, (argbs[j] >> 16) & 0xFF, (argbs[j] >> 8) & 0xFF, argbs[j] & 0xFF);

                                    GreyScaleArray.Add(colour);
                                }
                            }

                            {
                                var temp = reader.ReadInt32();
                                // Zero and -1 both leave the list null, and GetPeaks treats a null
                                // filtered scan as having no scan.
                                if (temp > 0)
                                {
                                    TopFilteredScan = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < temp; i++)
                                        TopFilteredScan.Add(reader.ReadInt32Array());
                                }
                            }

                            {
                                var top = reader.ReadInt32();
                                if (top > 0)
                                {
                                    BottomFilteredScan = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < top; i++)
                                    {
                                        BottomFilteredScan.Add(reader.ReadInt32Array());
                                    }
                                }
                            }

                            {
                                var top = reader.ReadInt32();
                                if (top > 0)
                                {
                                    TopScan = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < top; i++)
                                    {
                                        TopScan.Add(reader.ReadInt32Array());
                                    }
                                }
                            }

                            {
                                var top = reader.ReadInt32();
                                if (top > 0)
                                {
                                    TopScanHeaders = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < top; i++)
                                    {
                                        TopScanHeaders.Add(reader.ReadInt32Array());
                                    }
                                }
                            }

                            {
                                var top = reader.ReadInt32();
                                if (top > 0)
                                {
                                    GraphValuesTop = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < top; i++)
                                    {
                                        GraphValuesTop.Add(reader.ReadInt32Array());
                                    }
                                }
                            }

                            {
                                var top = reader.ReadInt32();
                                if (top > 0)
                                {
                                    GraphValuesBottom = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < top; i++)
                                    {
                                        GraphValuesBottom.Add(reader.ReadInt32Array());
                                    }
                                }
                            }

                            Name = reader.ReadString();

                            {
                                var top = reader.ReadInt32();
                                if (top > 0)
                                {
                                    BottomScan = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < top; i++)
                                        BottomScan.Add(reader.ReadInt32Array());
                                }
                            }

                            {
                                var top = reader.ReadInt32();
                                if (top > 0)
                                {
                                    BottomScanHeaders = new System.Collections.Generic.List<int[]>();
                                    for (var i = 0; i < top; i++)
                                        BottomScanHeaders.Add(reader.ReadInt32Array());
                                }
                            }

                            var configData = reader.ReadByteArray();
                            ScannerConfiguration = MFLConfig.FromBytes(configData);

                            SoftwareVersion = reader.ReadString();
                            Thickness = reader.ReadDouble();
                            // Last field of the record; it must stay after Thickness to match the
                            // writer.
                            CalType = (CalibrationType)reader.ReadInt32();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the V2 layout field by field into one byte array and stores it under "data". Each
        /// list is preceded by its count, with -1 standing for null so the reader can tell null
        /// from empty. The field order must match the V2 branch of the deserializing constructor
        /// read for read.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var writer = new SerializationWriter();
            writer.Write((int)FileFormatVersion);

            writer.Write(AutoBias);

            // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
            if (CalibrationPeaksList == null)
            {
                // -1 rather than 0 marks a null array, so the reader can leave the field null
                // instead of creating an empty one.
                writer.Write(-1);
            }
            else
            {
                writer.Write(CalibrationPeaksList.Length);
                foreach (var p in CalibrationPeaksList)
                {
                    writer.WriteObject(p);
                }
            }
            writer.Write(Coating);

            if (ColourArray == null)
            {
                // Both the count slot and the palette-length slot get -1, so the V2 reader, which
                // reads two ints here unconditionally, stays aligned.
                writer.Write(-1);
                writer.Write(-1);
            }
            else
            {
                writer.Write(ColourArray.Count);
                // The reader always takes a palette length after the count, so an empty list
                // writes a length of 0.
                writer.Write(ColourArray.Count > 0 ? ColourArray[0].Length : 0);
                if (ColourArray.Count > 0)
                {
                    for (var i = 0; i < ColourArray.Count; i++)
                    {
                        // Each palette is copied at the length of the first one. That is also the
                        // length written above and the length the reader allocates for every
                        // palette.
                        var temp = new int[ColourArray[0].Length];
                        for (var j = 0; j < ColourArray[0].Length; j++)
                        {
                            // ToArgb packs the colour as 0xAARRGGBB, and the reader undoes this
                            // with shifts and masks.
                            temp[j] = ColourArray[i][j].ToArgb();
                        }
                        writer.Write(temp);
                    }
                }
            }

            if (GreyScaleArray == null)
            {
                writer.Write(-1);
                writer.Write(-1);
            }
            else
            {
                writer.Write(GreyScaleArray.Count);
                writer.Write(GreyScaleArray.Count > 0 ? GreyScaleArray[0].Length : 0);
                if (GreyScaleArray.Count > 0)
                {
                    for (var i = 0; i < GreyScaleArray.Count; i++)
                    {
                        var temp = new int[GreyScaleArray[0].Length];
                        for (var j = 0; j < GreyScaleArray[0].Length; j++)
                        {
                            temp[j] = GreyScaleArray[i][j].ToArgb();
                        }
                        writer.Write(temp);
                    }
                }
            }

            // Each int-array list follows the same pattern: its count or -1, then one array per
            // row, in the same order the constructor reads them.
            if (TopFilteredScan == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(TopFilteredScan.Count);
                for (var i = 0; i < TopFilteredScan.Count; i++)
                {
                    writer.Write(TopFilteredScan[i]);
                }
            }

            if (BottomFilteredScan == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(BottomFilteredScan.Count);
                for (var i = 0; i < BottomFilteredScan.Count; i++)
                {
                    writer.Write(BottomFilteredScan[i]);
                }
            }

            if (TopScan == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(TopScan.Count);
                for (var i = 0; i < TopScan.Count; i++)
                {
                    writer.Write(TopScan[i]);
                }
            }

            if (TopScanHeaders == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(TopScanHeaders.Count);
                for (var i = 0; i < TopScanHeaders.Count; i++)
                {
                    writer.Write(TopScanHeaders[i]);
                }
            }

            if (GraphValuesTop == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(GraphValuesTop.Count);
                for (var i = 0; i < GraphValuesTop.Count; i++)
                {
                    writer.Write(GraphValuesTop[i]);
                }
            }

            if (GraphValuesBottom == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(GraphValuesBottom.Count);
                for (var i = 0; i < GraphValuesBottom.Count; i++)
                {
                    writer.Write(GraphValuesBottom[i]);
                }
            }
            writer.Write(Name);

            if (BottomScan == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(BottomScan.Count);
                for (var i = 0; i < BottomScan.Count; i++)
                    writer.Write(BottomScan[i]);
            }

            if (BottomScanHeaders == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(BottomScanHeaders.Count);
                for (var i = 0; i < BottomScanHeaders.Count; i++)
                    writer.Write(BottomScanHeaders[i]);
            }

            // ToBytes is called with no null check, so ScannerConfiguration must be set before the
            // object is serialized.
            writer.Write(ScannerConfiguration.ToBytes());

            writer.Write(SoftwareVersion);
            writer.Write(Thickness);
            writer.Write((int)CalType);
            // The entire record goes into one entry named "data", the key the constructor reads.
            info.AddValue("data", writer.ToArray());
        }

        /// <summary>
        /// For each of up to four peaks, finds the blob whose bounding box spans the peak's row in
        /// a thresholded copy of the detector's image, and turns its size into one float keyed by
        /// the peak index. Peaks with no matching blob get no key, so callers must test with
        /// ContainsKey. The temporary images produced by the detector are disposed before
        /// returning.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, float> GetDynamicCursor(MilaBex.FileFormats.FMTank.ConfigDetails conf, System.Drawing.Point[] peaks, System.Drawing.Bitmap mfl, System.Drawing.Bitmap stars, bool top)
        {
            var toReturn = new System.Collections.Generic.Dictionary<int, float>();

            System.Drawing.Bitmap input;
            System.Drawing.Bitmap output;
            System.Drawing.Bitmap overlaid;

            // A new detector is created on each call. It receives the temporary configuration
            // built in GetPeaks, and the bank image is passed as both of its source arguments.
            var temp = new BlobDetectionOrganic();
            temp.SetCalibrationPeaks(conf, null);

            temp.RunBlobDetection(ref mfl, ref mfl, out input, out output, out overlaid);

            // Walks the peaks from last to first; the order does not change the result because
            // each peak gets its own key. Each pass clones a fresh image, so thresholding one
            // peak's copy leaves the next untouched.
            for (var k = peaks.Length - 1; k >= 0; k--)
            {
                var finalImage = (System.Drawing.Bitmap)(top ? input.Clone() : output.Clone());

                // AForge's Threshold sets pixels at or above 16 to white and the rest to black.
                // This turns the greyscale image into the binary form that BlobCounter separates
                // into objects.
                var threshold = new AForge.Imaging.Filters.Threshold(16);
                threshold.ApplyInPlace(finalImage);

                var blobCounter = new AForge.Imaging.BlobCounter(finalImage);
                var rects = blobCounter.GetObjectsRectangles();

                foreach (var t in rects)
                {
                    // The test point's x is the rectangle's own horizontal centre, so only the
                    // vertical test matters: a rectangle matches when its rows span peaks[k].X,
                    // the peak position. The first match in BlobCounter's order wins.
                    if (t.Contains(new System.Drawing.Point((t.Left + t.Right) / 2, peaks[k].X)))
                    {
                        // Size formula: 1.3 × (Width × 4.572 + Height × 2) / 4. A blob 10 wide and
                        // 20 high gives 1.3 × (45.72 + 40) / 4 ≈ 27.86. Keys are loop indices, so
                        // Add never meets a duplicate.
                        toReturn.Add(k, 1.3f * (t.Width * 4.572f + t.Height * 2) / 4f);
                        break;
                    }
                }
                // Each clone is disposed in the same pass that uses it, so only the three detector
                // images remain until the end.
                finalImage.Dispose();
            }
            if (input != null) input.Dispose();
            if (output != null) output.Dispose();
            if (overlaid != null) overlaid.Dispose();
            return toReturn;
        }

        /// <summary>
        /// Returns one int row per bank with its eight peak values, ordered top 20, 40, 60, 80 then
        /// bottom 20, 40, 60, 80. When both filtered scans exist and at least one blob is measured,
        /// an extra four-value row is appended, interpolated from blob sizes in bank 2. A full
        /// result is cached in _peaks and returned unchanged by later calls.
        /// </summary>
        public System.Collections.Generic.List<int[]> GetPeaks()
        {
            if (_peaks != null)
                return _peaks;

            var peaksList = new System.Collections.Generic.List<int[]>();
            // CalibrationPeaksList must be set; an array of four banks yields four rows here.
            for (var i = 0; i < CalibrationPeaksList.Length; i++)
            {
                peaksList.Add(new[]
                {
                    CalibrationPeaksList[i].TopPeak20Value, CalibrationPeaksList[i].TopPeak40Value, CalibrationPeaksList[i].TopPeak60Value, CalibrationPeaksList[i].TopPeak80Value,
                    CalibrationPeaksList[i].BottomPeak20Value, CalibrationPeaksList[i].BottomPeak40Value, CalibrationPeaksList[i].BottomPeak60Value, CalibrationPeaksList[i].BottomPeak80Value
                });
            }

            // Without both filtered scans no images can be rendered, so only the bank rows are
            // returned. The cache stays empty, so a later call can still compute the full result.
            if ((TopFilteredScan == null) || (BottomFilteredScan == null))
                return peaksList;

            // The bank rows go into a temporary configuration that is used only for the blob
            // detector calls below.
            var configTemp = new MilaBex.FileFormats.FMTank.ConfigDetails(-1, "internal", peaksList);

            // Four interpolated values, filled below and appended as the last row.
            var lookupTemp = new int[4];

            var colourSettingsTemp = new ColourSettingsList();
            // One setting running from Black to White, so the rendered images use that ramp
            // instead of any user colours.
            colourSettingsTemp.Add(new ColourSettings(0, 0f, 1f, System.Drawing.Color.Black, System.Drawing.Color.White));

            // Both images drop the first 64 scan columns, so image column c is scan column c + 64.
            var workingImageTop = GetCalibrationImage(new ColourBarGenerator(colourSettingsTemp));
            var workingImageBottom = GetCalibrationImageBottom(new ColourBarGenerator(colourSettingsTemp));

            // Image columns 64–127 are scan columns 128–191, which is bank 2 in the 64-column
            // layout GetSideView uses; this is why the peaks below come from
            // CalibrationPeaksList[2]. Image columns 128–191 (scan columns 192–255) are cut out as
            // the second top image.
            var cropFilterTopMofl = new Crop(new System.Drawing.Rectangle(64, 0, 64, workingImageTop.Height));
            var workingImageTopMofl = cropFilterTopMofl.Apply((System.Drawing.Bitmap)workingImageTop);

            var cropFilterTopStars = new Crop(new System.Drawing.Rectangle(128, 0, 64, workingImageTop.Height));
            var workingImageTopStars = cropFilterTopStars.Apply((System.Drawing.Bitmap)workingImageTop);

            var cropFilterBottomMofl = new Crop(new System.Drawing.Rectangle(64, 0, 64, workingImageBottom.Height));
            var workingImageBottomMofl = cropFilterBottomMofl.Apply((System.Drawing.Bitmap)workingImageBottom);

            // A blank 64-column greyscale image with the bottom image's height, passed as the
            // fourth argument of the bottom call.
            var tempImage = new System.Drawing.Bitmap(64, workingImageBottom.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            tempImage.Palette = CustomPalette.Gray(tempImage.Palette, 255);

            var topPeaks = new System.Drawing.Point[4];
            // Each Point holds the peak's row position in X and its value in Y, and
            // GetDynamicCursor looks for a blob spanning row X.
            topPeaks[0] = new System.Drawing.Point(CalibrationPeaksList[2].TopPeak20Position, CalibrationPeaksList[2].TopPeak20Value);
            topPeaks[1] = new System.Drawing.Point(CalibrationPeaksList[2].TopPeak40Position, CalibrationPeaksList[2].TopPeak40Value);
            topPeaks[2] = new System.Drawing.Point(CalibrationPeaksList[2].TopPeak60Position, CalibrationPeaksList[2].TopPeak60Value);
            topPeaks[3] = new System.Drawing.Point(CalibrationPeaksList[2].TopPeak80Position, CalibrationPeaksList[2].TopPeak80Value);

            var bottomPeaks = new System.Drawing.Point[4];
            bottomPeaks[0] = new System.Drawing.Point(CalibrationPeaksList[2].BottomPeak20Position, CalibrationPeaksList[2].BottomPeak20Value);
            bottomPeaks[1] = new System.Drawing.Point(CalibrationPeaksList[2].BottomPeak40Position, CalibrationPeaksList[2].BottomPeak40Value);
            bottomPeaks[2] = new System.Drawing.Point(CalibrationPeaksList[2].BottomPeak60Position, CalibrationPeaksList[2].BottomPeak60Value);
            bottomPeaks[3] = new System.Drawing.Point(CalibrationPeaksList[2].BottomPeak80Position, CalibrationPeaksList[2].BottomPeak80Value);

            var in1 = new System.Collections.Generic.List<System.Drawing.PointF>();

            // The top call measures blobs in the detector's input image, and the bottom call
            // measures them in its output image.
            var topCursor = GetDynamicCursor(configTemp, topPeaks, workingImageTopMofl, workingImageTopStars, true);
            var bottomCursor = GetDynamicCursor(configTemp, bottomPeaks, workingImageBottomMofl, tempImage, false);

            // All six bitmaps are owned here and released once both cursor maps are built.
            workingImageTopMofl.Dispose();
            workingImageTopStars.Dispose();
            workingImageBottomMofl.Dispose();
            tempImage.Dispose();
            workingImageTop.Dispose();
            workingImageBottom.Dispose();

            // Runs from peak index 0 to the highest index found on either side, and index i
            // becomes x = (i + 1) × 0.2, so indices 0–3 map to 0.2, 0.4, 0.6 and 0.8. When both
            // sides are measured the two sizes are averaged; for example 26 and 30 give 28. An
            // index missing on both sides adds no point, and two empty maps add nothing.
            for (var i = 0; i <= System.Math.Max(topCursor.Keys.Count > 0 ? System.Linq.Enumerable.Max(topCursor.Keys) : 0, bottomCursor.Keys.Count > 0 ? System.Linq.Enumerable.Max(bottomCursor.Keys) : 0); i++)
            {
                if (topCursor.ContainsKey(i) && bottomCursor.ContainsKey(i))
                {
                    in1.Add(new System.Drawing.PointF((i + 1) * 0.2f, 0.5f * (topCursor[i] + bottomCursor[i])));
                }
                else if (topCursor.ContainsKey(i))
                {
                    in1.Add(new System.Drawing.PointF((i + 1) * 0.2f, topCursor[i]));
                }
                else if (bottomCursor.ContainsKey(i))
                {
                    in1.Add(new System.Drawing.PointF((i + 1) * 0.2f, bottomCursor[i]));
                }
            }

            // Without any measured point the lookup row is skipped, and the bank rows alone are
            // cached.
            if (in1.Count > 0)
            {
                for (var j = 0; j < lookupTemp.Length; j++)
                {
                    // The sample locations are j / 3: 0, 1/3, 2/3 and 1.
                    var location = j / (double)(lookupTemp.Length - 1);
                    var previous = new System.Drawing.PointF(0F, 0F);
                    for (var k = 0; k < in1.Count; k++)
                    {
                        var point = in1[k];
                        // Piecewise-linear lookup that starts from the origin (0, 0). The first
                        // segment whose x range holds the location is used; if none does, the last
                        // segment is extended. With points (0.2, 28), (0.4, 40), (0.6, 50), (0.8,
                        // 60): location 0 gives 0, 1/3 gives (0.133 / 0.2) × 12 + 28 = 36, and 2/3
                        // gives about 53. Location 1 extends the last segment to (0.4 / 0.2) × 10
                        // + 50 = 70.
                        if (((previous.X <= location) && (location < in1[k].X)) || (k == in1.Count - 1))
                        {
                            lookupTemp[j] = (int)System.Math.Round(((location - previous.X) / (point.X - previous.X)) * (point.Y - previous.Y) + previous.Y);
                            break;
                        }
                        previous = point;
                    }
                }
                // The appended row has four values, unlike the eight-value bank rows, and sits
                // after them.
                peaksList.Add(lookupTemp);
            }

            _peaks = peaksList;
            return peaksList;
        }

        /// <summary>
        /// Must run before AddSensorCalibrationPeaks, which stores into this array by index; slots
        /// keep their default value until filled.
        /// </summary>
        public void InitialisePeaksObject(int banks)
        {
            CalibrationPeaksList = new MFLCalibrationPeaks[banks];
        }
        /// <summary>
        /// Both arrays need at least eight entries, ordered top 20, 40, 60, 80 then bottom 20, 40,
        /// 60, 80, with each position paired with the value at the same index. location must lie
        /// within the array sized by InitialisePeaksObject.
        /// </summary>
        public void AddSensorCalibrationPeaks(int[] peakValues, int[] peakLocations, int location)
        {
            var temp = new MFLCalibrationPeaks
            {
                TopPeak20Position = peakLocations[0],
                TopPeak20Value = peakValues[0],
                TopPeak40Position = peakLocations[1],
                TopPeak40Value = peakValues[1],
                TopPeak60Position = peakLocations[2],
                TopPeak60Value = peakValues[2],
                TopPeak80Position = peakLocations[3],
                TopPeak80Value = peakValues[3],
                BottomPeak20Position = peakLocations[4],
                BottomPeak20Value = peakValues[4],
                BottomPeak40Position = peakLocations[5],
                BottomPeak40Value = peakValues[5],
                BottomPeak60Position = peakLocations[6],
                BottomPeak60Value = peakValues[6],
                BottomPeak80Position = peakLocations[7],
                BottomPeak80Value = peakValues[7]
            };
            CalibrationPeaksList[location] = temp;
        }
        /// <summary>
        /// Splits raw bytes from one pass into records of (NoOfBatches + 1) × BatchSize[0] bytes.
        /// The first batch of each record becomes a header row, and the remaining batches are
        /// joined into one data row. forward selects the top lists, otherwise the bottom ones, and
        /// each call replaces that side's previous rows. Returns false only when
        /// ScannerConfiguration is null.
        /// </summary>
        public bool AddScanData(byte[] rawData, bool forward)
        {
            if (ScannerConfiguration == null)
            {
                return false;
            }
            if (forward)
            {
                TopScan = new System.Collections.Generic.List<int[]>();
                TopScanHeaders = new System.Collections.Generic.List<int[]>();
            }
            else
            {
                BottomScan = new System.Collections.Generic.List<int[]>();
                BottomScanHeaders = new System.Collections.Generic.List<int[]>();
            }
            // Number of whole records; trailing bytes are ignored. With NoOfBatches 4 and
            // BatchSize[0] 64 a record is 320 bytes, so 1000 bytes give 3 records and the last 40
            // bytes are dropped.
            var x = rawData.Length / ((ScannerConfiguration.NoOfBatches + 1) * ScannerConfiguration.BatchSize[0]);
            for (var j = 0; j < x; j++)
            {
                var tempData = new int[ScannerConfiguration.BatchSize[0] * ScannerConfiguration.NoOfBatches];
                for (var i = 0; i < ScannerConfiguration.NoOfBatches + 1; i++)
                {
                    // Batch 0 gets its own header-sized array, and batch 1 starts the data array
                    // that batches 1 to NoOfBatches share.
                    if (i == 0)
                    {
                        tempData = new int[ScannerConfiguration.BatchSize[0]];
                    }
                    // Data batch i is written at offset (i − 1) × BatchSize[0] in the shared
                    // array; with 64-sample batches, batch 3 sample 0 lands at index 128.
                    if (i == 1)
                    {
                        tempData = new int[ScannerConfiguration.BatchSize[0] * ScannerConfiguration.NoOfBatches];
                    }
                    for (var s = 0; s < ScannerConfiguration.BatchSize[0]; s++)
                    {
                        // Example with 4 batches of 64: record j = 2, batch i = 1, sample s = 5
                        // reads byte 2 × 320 + 64 + 5 = 709.
                        var location = (j * ((ScannerConfiguration.NoOfBatches + 1) * ScannerConfiguration.BatchSize[0])) //location for where the data set starts
                                     + (i * ScannerConfiguration.BatchSize[0]) //add the location from the relevant batch
                                     + (s);
                        // Each byte is widened to an int. BitConverter reads the four bytes in the
                        // machine's byte order; on little-endian hardware the data byte is the low
                        // byte, so the result equals the byte value, 0–255.
                        if (i == 0)
                            tempData[s] = BitConverter.ToInt32(new[]
                            {
                                rawData[location], (byte) 0x00, (byte) 0x00, (byte) 0x00
                            }, 0);
                        else
                            tempData[s + i * ScannerConfiguration.BatchSize[0] - ScannerConfiguration.BatchSize[0]] = BitConverter.ToInt32(new[]
                            {
                                rawData[location], (byte) 0x00, (byte) 0x00, (byte) 0x00
                            }, 0);
                    }
                    // Headers are added at batch 0, and the data row is added once batch 4 has
                    // been reached.
                    if (forward)
                    {
                        if (i == 0)
                            TopScanHeaders.Add(tempData);
                        else if (i == 4)
                            TopScan.Add(tempData);
                    }
                    else
                    {
                        if (i == 0)
                            BottomScanHeaders.Add(tempData);
                        else if (i == 4)
                            BottomScan.Add(tempData);
                    }
                }
            }
            // The reverse pass is flipped only for CalType V2. Both lists are reversed together so
            // each header stays at the index of its data row.
            if (!forward && (BottomScan != null) && (CalType == CalibrationType.V2))
            {
                BottomScan.Reverse();
                BottomScanHeaders.Reverse();
            }
            return true;
        }
        /// <summary>
        /// Computes one offset per column: the mean of that column over all TopScan rows, using
        /// integer division, minus 128. Returns false when ScannerConfiguration or TopScan is null.
        /// TopScan needs at least one row, every row as long as the first, and that length no
        /// greater than NoOfBatches × BatchSize[0]; rows from AddScanData meet this.
        /// </summary>
        public bool GenerateAutoBiasData()
        {
            if (ScannerConfiguration == null)
            {
                return false;
            }
            if (TopScan == null)
            {
                return false;
            }
            AutoBias = new int[ScannerConfiguration.NoOfBatches * ScannerConfiguration.BatchSize[0]];
            foreach (var t in TopScan)
            {
                for (var j = 0; j < TopScan[0].Length; j++)
                {
                    AutoBias[j] += t[j];
                }
            }
            for (var j = 0; j < TopScan[0].Length; j++)
            {
                // Example: column values 130, 132 and 131 sum to 393, and 393 / 3 gives 131, so
                // the offset is 3. Integer division truncates, so a sum of 383 over 3 rows gives
                // 127 and an offset of −1.
                AutoBias[j] = (AutoBias[j] / TopScan.Count) - 128;
            }
            return true;
        }

        /// <summary>
        /// Reduces each row to one point: x is the row index and y is the largest value in columns
        /// 64 × batch + 5 through 64 × batch + 58, which leaves out five columns at each bank edge.
        /// For batch 2 that is columns 133–186. The maximum starts at 0, so an all-negative stretch
        /// yields 0, and rows must be at least 64 × batch + 59 long.
        /// </summary>
        public System.Drawing.PointF[] GetSideView(System.Collections.Generic.List<int[]> data, int batch)
        {
            var toReturn = new System.Drawing.PointF[data.Count];
            var increment = 64 * batch;
            var buffer = 5;
            for (var j = 0; j < data.Count; j++)
            {
                var max = 0;
                for (var k = buffer; k < 64 - buffer; k++)
                {
                    max = System.Math.Max(max, data[j][k + increment]);
                }
                toReturn[j] = new System.Drawing.PointF(j, max);
            }
            return toReturn;
        }

        /// <summary>
        /// Recomputes CalibrationPeaksList from the two filtered scans, replacing any previous
        /// peaks; both lists must be non-null.
        /// </summary>
        public void GeneratePeaks()
        {
            CalibrationPeaksList = GeneratePeaks(TopFilteredScan, BottomFilteredScan);
        }

        /// <summary>
        /// For each of four 64-column banks, builds the side view of both scans, stores the maxima
        /// in GraphValuesTop and GraphValuesBottom, and runs PeakDetection with a threshold of 2
        /// and a filter argument of 30. The graph lists are replaced first, so after a call each
        /// holds exactly four arrays. Returns the new peak sets without assigning them; the
        /// parameterless overload does that.
        /// </summary>
        public MFLCalibrationPeaks[] GeneratePeaks(System.Collections.Generic.List<int[]> sourceTop, System.Collections.Generic.List<int[]> sourceBottom)
        {
            GraphValuesTop = new System.Collections.Generic.List<int[]>();
            GraphValuesBottom = new System.Collections.Generic.List<int[]>();

            // The bank count is fixed at four, so scans need at least 64 × 3 + 59 = 251 columns
            // for GetSideView.
            var listToReturn = new MFLCalibrationPeaks[4]; //banks
            for (var i = 0; i < listToReturn.Length; i++)
            {
                var temp = new MFLCalibrationPeaks();

                var sideViewTop = GetSideView(sourceTop, i);
                var sideViewBottom = GetSideView(sourceBottom, i);

                var top = new int[sideViewTop.Length];
                // The Y values are truncated back to ints for the graph arrays; they started as
                // ints, so nothing is lost.
                for (var j = 0; j < sideViewTop.Length; j++)
                    top[j] = (int)sideViewTop[j].Y;
                GraphValuesTop.Add(top);

                var bottom = new int[sideViewBottom.Length];
                for (var j = 0; j < sideViewBottom.Length; j++)
                    bottom[j] = (int)sideViewBottom[j].Y;
                GraphValuesBottom.Add(bottom);

                const float threshold = 2;
                System.Collections.Generic.List<System.Drawing.PointF> startPeaks, endPeaks;

                PeakDetection.PeakDetect(sideViewTop, threshold, out startPeaks, out endPeaks);
                endPeaks = PeakDetection.FilterCalibrationPeaks(endPeaks, sideViewTop.Length, 30);
                // The first filtered peak goes to the 80 slot, and later ones go to 60, 40 and 20.
                // With only two peaks, for example, the 40 and 20 slots keep their defaults.
                if (endPeaks.Count > 0)
                {
                    temp.TopPeak80Position = (int)endPeaks[0].X;
                    temp.TopPeak80Value = (int)endPeaks[0].Y;

                    if (endPeaks.Count > 1)
                    {
                        temp.TopPeak60Position = (int)endPeaks[1].X;
                        temp.TopPeak60Value = (int)endPeaks[1].Y;

                        if (endPeaks.Count > 2)
                        {
                            temp.TopPeak40Position = (int)endPeaks[2].X;
                            temp.TopPeak40Value = (int)endPeaks[2].Y;

                            if (endPeaks.Count > 3)
                            {
                                temp.TopPeak20Position = (int)endPeaks[3].X;
                                temp.TopPeak20Value = (int)endPeaks[3].Y;
                            }
                        }
                    }
                }

                PeakDetection.PeakDetect(sideViewBottom, threshold, out startPeaks, out endPeaks);
                endPeaks = PeakDetection.FilterCalibrationPeaks(endPeaks, sideViewBottom.Length, 30);
                if (endPeaks.Count > 0)
                {
                    temp.BottomPeak80Position = (int)endPeaks[0].X;
                    temp.BottomPeak80Value = (int)endPeaks[0].Y;

                    if (endPeaks.Count > 1)
                    {
                        temp.BottomPeak60Position = (int)endPeaks[1].X;
                        temp.BottomPeak60Value = (int)endPeaks[1].Y;

                        if (endPeaks.Count > 2)
                        {
                            temp.BottomPeak40Position = (int)endPeaks[2].X;
                            temp.BottomPeak40Value = (int)endPeaks[2].Y;

                            if (endPeaks.Count > 3)
                            {
                                temp.BottomPeak20Position = (int)endPeaks[3].X;
                                temp.BottomPeak20Value = (int)endPeaks[3].Y;
                            }
                        }
                    }
                }

                listToReturn[i] = temp;
            }
            return listToReturn;
        }

        public MFLCalibrationPeaks[] GeneratePeaksOld(System.Collections.Generic.List<int[]> sourceTop, System.Collections.Generic.List<int[]> sourceBottom)
        {
            var listToReturn = new MFLCalibrationPeaks[4]; //banks
            var temp = new MFLCalibrationPeaks();

            GraphValuesTop = new System.Collections.Generic.List<int[]>();
            GraphValuesBottom = new System.Collections.Generic.List<int[]>();

            var topMarkers = FindSensorMarkers(sourceTop, 0, 64, true);
            var bottomMarkers = FindSensorMarkers(sourceBottom, 0, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            listToReturn[0] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(sourceTop, 64, 64, true);
            bottomMarkers = FindSensorMarkers(sourceTop, 64, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            listToReturn[1] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(sourceTop, 128, 64, true);
            bottomMarkers = FindSensorMarkers(sourceTop, 128, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            listToReturn[2] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(sourceTop, 192, 64, true);
            bottomMarkers = FindSensorMarkers(sourceTop, 192, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            listToReturn[3] = temp;
            return listToReturn;
        }

        public void GeneratePeaksOld()
        {
            CalibrationPeaksList = new MFLCalibrationPeaks[4];
            var temp = new MFLCalibrationPeaks();

            GraphValuesTop = new System.Collections.Generic.List<int[]>();
            GraphValuesBottom = new System.Collections.Generic.List<int[]>();

            var topMarkers = FindSensorMarkers(TopFilteredScan, 0, 64, true);
            var bottomMarkers = FindSensorMarkers(BottomFilteredScan, 0, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[0] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(TopFilteredScan, 64, 64, true);
            bottomMarkers = FindSensorMarkers(BottomFilteredScan, 64, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = topMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[1] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(TopFilteredScan, 128, 64, true);
            bottomMarkers = FindSensorMarkers(BottomFilteredScan, 128, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[2] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(TopFilteredScan, 192, 64, true);
            bottomMarkers = FindSensorMarkers(BottomFilteredScan, 192, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[3] = temp;
        }
        public void GeneratePeaks2Old()
        {
            CalibrationPeaksList = new MFLCalibrationPeaks[4];
            var temp = new MFLCalibrationPeaks();

            GraphValuesTop = new System.Collections.Generic.List<int[]>();
            GraphValuesBottom = new System.Collections.Generic.List<int[]>();

            var topMarkers = FindSensorMarkers(TopFilteredScan, 0, 32, true);
            var bottomMarkers = FindSensorMarkers(BottomFilteredScan, 32, 32, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[0] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(TopFilteredScan, 64, 32, true);
            bottomMarkers = FindSensorMarkers(BottomFilteredScan, 96, 32, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = topMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[1] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(TopFilteredScan, 128, 32, true);
            bottomMarkers = FindSensorMarkers(BottomFilteredScan, 160, 32, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[2] = temp;

            temp = new MFLCalibrationPeaks();
            topMarkers = FindSensorMarkers(TopFilteredScan, 192, 64, true);
            bottomMarkers = FindSensorMarkers(BottomFilteredScan, 192, 64, false);
            temp.TopPeak20Position = topMarkers[0, 0];
            temp.TopPeak20Value = topMarkers[0, 1];
            temp.TopPeak40Position = topMarkers[1, 0];
            temp.TopPeak40Value = topMarkers[1, 1];
            temp.TopPeak60Position = topMarkers[2, 0];
            temp.TopPeak60Value = topMarkers[2, 1];
            temp.TopPeak80Position = topMarkers[3, 0];
            temp.TopPeak80Value = topMarkers[3, 1];

            temp.BottomPeak20Position = bottomMarkers[0, 0];
            temp.BottomPeak20Value = bottomMarkers[0, 1];
            temp.BottomPeak40Position = bottomMarkers[1, 0];
            temp.BottomPeak40Value = bottomMarkers[1, 1];
            temp.BottomPeak60Position = bottomMarkers[2, 0];
            temp.BottomPeak60Value = bottomMarkers[2, 1];
            temp.BottomPeak80Position = bottomMarkers[3, 0];
            temp.BottomPeak80Value = bottomMarkers[3, 1];
            CalibrationPeaksList[3] = temp;
        }
        /// <summary>
        /// Turns a rows × columns array into a list of int rows. The cast truncates toward zero, so
        /// 3.9 becomes 3 and −2.7 becomes −2.
        /// </summary>
        public System.Collections.Generic.List<int[]> ConvertFilteredDataToList(double[,] source)
        {
            var data = new System.Collections.Generic.List<int[]>();
            for (var i = 0; i < source.GetLength(0); i++)
            {
                var temp = new int[source.GetLength(1)];
                for (var j = 0; j < source.GetLength(1); j++)
                    temp[j] = (int)source[i, j];
                data.Add(temp);
            }
            return data;
        }
        /// <summary>
        /// Same conversion for byte data; each value widens to 0–255 without loss.
        /// </summary>
        public System.Collections.Generic.List<int[]> ConvertFilteredDataToList(byte[,] source)
        {
            var data = new System.Collections.Generic.List<int[]>();
            for (var i = 0; i < source.GetLength(0); i++)
            {
                var temp = new int[source.GetLength(1)];
                for (var j = 0; j < source.GetLength(1); j++)
                    temp[j] = source[i, j];
                data.Add(temp);
            }
            return data;
        }
        /// <summary>
        /// Inverse of ConvertFilteredDataToList: builds a rectangular array whose width is the
        /// first row's length. An empty list throws on scanData[0], a shorter later row throws
        /// IndexOutOfRangeException, and extra values in a longer row are dropped.
        /// </summary>
        public double[,] ConvertRawDataToFilterVersion(System.Collections.Generic.List<int[]> scanData)
        {
            var data = new double[scanData.Count, scanData[0].Length];
            for (var i = 0; i < scanData.Count; i++)
            {
                for (var j = 0; j < scanData[0].Length; j++)
                    data[i, j] = scanData[i][j];
            }
            return data;
        }
        private int[,] FindSensorMarkers(System.Collections.Generic.List<int[]> data, int offset, int lengthOfSensorSet, bool top)
        {
            return null;
        }

        private int[,] FindSensorMarkersOld(System.Collections.Generic.List<int[]> data, int offset, int lengthOfSensorSet, bool top)
        {
            var locations = new int[4, 2];
            var peakSet = new int[data.Count];
            for (var i = 0; i < data.Count; i++)
            {
                var value = int.MinValue;
                for (var j = 0; j < lengthOfSensorSet; j++)
                {
                    if (data[i][j + offset] > value)
                        value = data[i][j + offset];
                }
                peakSet[i] = value;
            }
            if (top)
                GraphValuesTop.Add(peakSet);
            else
                GraphValuesBottom.Add(peakSet);

            var start = data.Count - 1;
            if (start > 20)
                start -= 20;

            for (var i = 3; i >= 0; i--)
            {
                var value = int.MinValue;
                var position = 0;
                if (i == 3)
                {
                    for (var j = start; j > -1; j--)
                    {
                        if (peakSet[j] >= value)
                        {
                            value = peakSet[j];
                            position = j;
                        }
                    }
                }
                else
                {
                    var end = start - 60;
                    if (end < 0)
                        end = 0;

                    for (var j = start; j > end; j--)
                    {
                        if (peakSet[j] >= value)
                        {
                            value = peakSet[j];
                            position = j;
                        }
                    }
                }
                locations[i, 0] = position;
                locations[i, 1] = value;
                start = position - 40;
            }
            return locations;
        }

        /// <summary>
        /// Renders BottomFilteredScan as an 8-bit indexed bitmap: one image row per scan row, using
        /// the scan columns from 64 onward, with each value clamped to 0–255 and used as a palette
        /// index. Locked rows are padded to a stride that is a multiple of four bytes, so the
        /// buffer is addressed by stride. For a width of 190 the stride is 192 and the two padding
        /// bytes stay 0. The caller owns the returned image and must dispose it.
        /// </summary>
        public System.Drawing.Image GetCalibrationImageBottom(ColourBarGenerator generator)
        {
            var image = new System.Drawing.Bitmap(BottomFilteredScan[0].Length - 64, BottomFilteredScan.Count, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            var rect = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);
            var imageInformation = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
            var pixels = new byte[imageInformation.Stride * imageInformation.Height];
            for (var i = 0; i < BottomFilteredScan.Count; i++)
            {
                var address = i * imageInformation.Stride;
                for (var j = 64; j < BottomFilteredScan[0].Length; j++)
                {
                    var value = BottomFilteredScan[i][j];
                    // Clamping stops out-of-range filtered values such as −5 or 300 from wrapping
                    // when cast to a byte; they become 0 and 255.
                    if (value < 0) value = 0;
                    else if (value > 255) value = 255;
                    pixels[address + (j - 64)] = (byte)value;
                }
            }
            // The copy covers stride × height bytes, exactly the locked area.
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, imageInformation.Scan0, pixels.Length);
            image.UnlockBits(imageInformation);
            // Bitmap.Palette returns a copy, so the palette is built from that copy and assigned
            // back for the change to take effect.
            image.Palette = CustomPalette.FromGenerator(image.Palette, generator);
            return image;
        }
        /// <summary>
        /// Top-pass twin of GetCalibrationImageBottom, with the same column offset, clamping and
        /// palette handling. Requires TopFilteredScan to have at least one row of more than 64
        /// values.
        /// </summary>
        public System.Drawing.Image GetCalibrationImage(ColourBarGenerator generator)
        {
            var image = new System.Drawing.Bitmap(TopFilteredScan[0].Length - 64, TopFilteredScan.Count, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            var rect = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);
            var imageInformation = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
            var pixels = new byte[imageInformation.Stride * imageInformation.Height];
            for (var i = 0; i < TopFilteredScan.Count; i++)
            {
                var address = i * imageInformation.Stride;
                for (var j = 64; j < TopFilteredScan[0].Length; j++)
                {
                    var value = TopFilteredScan[i][j];
                    if (value < 0) value = 0;
                    else if (value > 255) value = 255;
                    pixels[address + (j - 64)] = (byte)value;
                }
            }
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, imageInformation.Scan0, pixels.Length);
            image.UnlockBits(imageInformation);
            image.Palette = CustomPalette.FromGenerator(image.Palette, generator);
            return image;
        }
        /// <summary>
        /// Builds one identical 256-colour palette per CalibrationPeaksList entry. Indices 0–100
        /// come from cols at i / 100 (0 to 1), indices 128–255 come from a single fixed colour at
        /// (i − 128) / 100 (0 to 1.27), and indices 101–127 keep the default Color, ARGB 0. For
        /// example, index 50 samples cols at 0.5, and index 150 samples the fixed colour at 0.22.
        /// </summary>
        public System.Collections.Generic.List<System.Drawing.Color[]> GenerateColourScheme(ColourSettingsList cols, float threshold)
        {
            var listToReturn = new System.Collections.Generic.List<System.Drawing.Color[]>();
            System.Drawing.Color[] palette;
            var recommendedRedPulse = new ColourSettingsList();
            recommendedRedPulse.Add(new ColourSettings(0, 0f, 1f, System.Drawing.Color.FromArgb(84, 22, 110), System.Drawing.Color.FromArgb(84, 22, 110)));
            var genLoss = new ColourBarGenerator(cols);
            var genGain = new ColourBarGenerator(recommendedRedPulse);
            // The loop variable is not read; only the number of entries matters, and a null
            // CalibrationPeaksList throws here.
            foreach (var _ in CalibrationPeaksList)
            {
                palette = new System.Drawing.Color[256];
                for (var i = 0; i < 256; i++)
                {
                    if (i <= 100)
                        palette[i] = genLoss.GetColor(i / 100f, threshold);
                    if (i >= 128)
                        palette[i] = genGain.GetColor((i - 128) / 100f, threshold);
                }
                listToReturn.Add(palette);
            }
            return listToReturn;
        }

        /// <summary>
        /// One palette per CalibrationPeaksList entry, each being the 256-colour list that
        /// GetColorList returns for the full colour settings.
        /// </summary>
        public System.Collections.Generic.List<System.Drawing.Color[]> GenerateRawColourScheme(ColourSettingsList colors, float threshold)
        {
            var listToReturn = new System.Collections.Generic.List<System.Drawing.Color[]>();
            var genBig = new ColourBarGenerator(colors);
            foreach (var _ in CalibrationPeaksList)
            {
                listToReturn.Add(genBig.GetColorList(256, threshold));
            }
            return listToReturn;
        }

        /// <summary>
        /// Loss palettes are built with a threshold of 0.2.
        /// </summary>
        public void SetColourArray(ColourSettingsList colors)
        {
            ColourArray = GenerateColourScheme(colors, 0.2f);
        }
        /// <summary>
        /// Grey palettes are built with a threshold of 0.
        /// </summary>
        public void SetGreyScaleArray(ColourSettingsList colors)
        {
            GreyScaleArray = GenerateRawColourScheme(colors, 0.0f);
        }

        /// <summary>
        /// Estimates a threshold from one side view. It keeps points more than 25 rows from either
        /// end and more than margin rows from each of the side's four peak positions, averages
        /// their heights and triples the result. With 200 rows, x from 26 to 173 survives the edge
        /// filter, and with margin 25 a peak at 100 removes x from 75 to 125.
        /// </summary>
        private double CalculateRecommendedThreshold(System.Drawing.PointF[] sideView, MFLCalibrationPeaks peaks, bool top, double margin)
        {
            // An empty side view throws here, outside the try below.
            var bufferMax = sideView.Last().X; // Okay to do as it is now sorted
            const double bufferMin = 25; //The length of a sensor in our config file. used to see if this function still works after changing number of sensors
            var filtered = System.Linq.Enumerable.Where(sideView, p => p.X > bufferMin && p.X < bufferMax - bufferMin);
            int[] peakSet;
            if (top)
            {
                peakSet = new[] { peaks.TopPeak20Position, peaks.TopPeak40Position, peaks.TopPeak60Position, peaks.TopPeak80Position };
            }
            else
            {
                peakSet = new[] { peaks.BottomPeak20Position, peaks.BottomPeak40Position, peaks.BottomPeak60Position, peaks.BottomPeak80Position };
            }
            foreach (var t in peakSet)
            {
                var toRemove = t;
                // The Where calls are deferred until Average enumerates them; copying t into
                // toRemove gives each lambda its own peak position.
                filtered = filtered.Where(p => System.Math.Abs(p.X - toRemove) > margin);
            }
            double avgResult;
            try
            {
                avgResult = System.Linq.Enumerable.Average(System.Linq.Enumerable.Select(filtered, p => p.Y));
                avgResult *= 3;
            }
            catch
            {
                // Reached when no point survives the filters, because Average throws on an empty
                // sequence. Any other exception raised during the enumeration also lands here and
                // yields the same 20.
                avgResult = 20;
            }

            return avgResult;
        }
        /// <summary>
        /// Uses bank 2 of both filtered scans, and also tests CalibrationPeaksList[3]'s top
        /// positions against the top side view. It takes the largest of the three thresholds and
        /// asks bank 2's peaks for the top and bottom percentage at that threshold. Returns that
        /// threshold and the larger percentage times 100; both filtered scans and at least four
        /// peak entries are needed.
        /// </summary>
        public System.Tuple<double, double> CalculateRecommendedThreshold() // Value, Percentage(pre-normal curve)
        {
            var sideViewTop = GetSideView(TopFilteredScan, 2);
            var sideViewTopNotch = GetSideView(TopFilteredScan, 2);
            var sideViewBottom = GetSideView(BottomFilteredScan, 2);

            var topThresholdPosition = CalculateRecommendedThreshold(sideViewTop, CalibrationPeaksList[2], true, 25);
            var bottomThresholdPosition = CalculateRecommendedThreshold(sideViewBottom, CalibrationPeaksList[2], false, 25);
            var topThresholdNotch = CalculateRecommendedThreshold(sideViewTopNotch, CalibrationPeaksList[3], true, 25);

            var bestThreshold = System.Linq.Enumerable.Max(new[] { bottomThresholdPosition, topThresholdPosition, topThresholdNotch });


            var percentageTop = CalibrationPeaksList[2].GetPercentage(bestThreshold, true);
            var percentageBottom = CalibrationPeaksList[2].GetPercentage(bestThreshold, false);
            CalibrationPeaksList[3].GetPercentage(bestThreshold, true); //Notch

            var worstCase = System.Math.Max(percentageBottom, percentageTop);
            // Floors the reported percentage: percentages of 0.15 and 0.12 give 0.2, which is
            // returned as 20.
            worstCase = System.Math.Max(worstCase, 0.2);

            return new System.Tuple<double, double>(bestThreshold, worstCase * 100);
        }

        /// <summary>
        /// For each given batch, fetches two lookups from a configuration built on GetPeaks, with
        /// the bool argument true then false, and finds the first index whose value reaches percent
        /// truncated to an int. The result is the largest such index over all lookups, or 0 when no
        /// lookup reaches the target. For percent 37.8 the target is 37, and a lookup {10, 30, 40,
        /// 55} gives index 2.
        /// </summary>
        public double CalculateRecommenedThresholdUValue(double percent, int[] batches)
        {
            double maxVariation = 0;
            int varianceAsInt = (int)percent;


            // GetPeaks may return cached rows, so this configuration reflects the peaks from its
            // first full computation.
            var temp = new MilaBex.FileFormats.FMTank.ConfigDetails
            {
                PeaksList = GetPeaks(),
                CalReference = 0,
                CalFilename = "calrun"
            };

            foreach (var t in batches)
            {
                for (var j = 0; j < 2; j++)
                {
                    var lookup = temp.GetLookup(t, j == 0);

                    for (var k = 0; k < lookup.Length; k++)
                    {
                        if (varianceAsInt <= lookup[k])
                        {
                            maxVariation = System.Math.Max(maxVariation, k);
                            break;
                        }
                    }
                }
            }
            return maxVariation;
        }
    }
}
