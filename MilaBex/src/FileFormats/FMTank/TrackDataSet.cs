using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using MilaBex.Devices.MFL;
using MilaBex.SignalProcessing;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// One pass of the scanner along a track: the raw scan lines (RawData[line, channel]) from
    /// StartX over ScannedLength along the track (backwards when Reverse), and the filtered
    /// result.
    /// </summary>
    [Serializable]
    public class TrackDataSet
    {
        /// <summary>
        /// Scan lines; 320-byte scanner records (channels at 64..319) or 256 channels.
        /// </summary>
        public byte[,] RawData;
        public double StartX;
        public double ScannedLength;
        public bool Reverse;
        /// <summary>
        /// Encoder steps per scan line; a line moves 2 * EncoderRatio along the track.
        /// </summary>
        public double EncoderRatio = 1;
        public DateTime ScannedAt = DateTime.Now;
        public FilterSandbox filterSandbox;
        /// <summary>
        /// The 64-byte scanner header of each scan line, once SplitHeaderData has run.
        /// </summary>
        public byte[,] HeaderData;
        public int MaxDefect;
        public int MinDefect;

        [NonSerialized]
        private Dictionary<string, Bitmap> textureCache;
        /// <summary>
        /// Set by an importer: the scan made from this segment and its file id.
        /// </summary>
        [NonSerialized]
        public int ScanId;
        [NonSerialized]
        public Guid FileId;

        /// <summary>
        /// Filters the raw data through filter.exe, as every filter run of the program does.
        /// filterSandbox stays null when the data is shorter than the filter chain needs.
        /// </summary>
        public void GenerateFilterSandbox(int[] autoBias, ConfigDetails config, string ratioFile, decimal thickness, int filterLength, int channelsToRemove)
        {
            filterSandbox = null;
            if (RawData == null)
                return;
            var data = GetFilterInput();
            SandboxHelper.TopBottomSettingsFile = ratioFile;
            filterSandbox = SandboxHelper.RunExternal(ref config, ref data, false, thickness, filterLength, channelsToRemove);
        }

        private double[,] GetFilterInput()
        {
            int rows = RawData.GetLength(0), columns = RawData.GetLength(1);
            if (columns == 320)
            {
                var flat = new byte[rows * columns];
                Buffer.BlockCopy(RawData, 0, flat, 0, flat.Length);
                return SandboxHelper.ConverScannerDataToFilter(flat);
            }
            var data = new double[rows, columns];
            for (var i = 0; i < rows; i++)
                for (var j = 0; j < columns; j++)
                    data[i, j] = RawData[i, j];
            return data;
        }

        public void SetMaxDefect()
        {
            MaxDefect = Extreme(true);
        }

        public void SetMinDefect()
        {
            MinDefect = Extreme(false);
        }

        private int Extreme(bool max)
        {
            if (filterSandbox == null)
                return max ? int.MinValue : int.MaxValue;
            var data = filterSandbox.GetData();
            int result = max ? 0 : 255;
            foreach (var value in data)
                result = max ? Math.Max(result, value) : Math.Min(result, value);
            return result;
        }

        /// <summary>
        /// Splits 320-byte scanner records into HeaderData (64 bytes a line) and RawData (the
        /// 256 channels). Data already split is left as it is.
        /// </summary>
        public void SplitHeaderData()
        {
            if (RawData == null || RawData.GetLength(1) != ScannerBase.LineLength)
                return;
            int lines = RawData.GetLength(0), header = ScannerBase.HeaderLength, channels = ScannerBase.LineLength - header;
            HeaderData = new byte[lines, header];
            var data = new byte[lines, channels];
            for (var i = 0; i < lines; i++)
            {
                Buffer.BlockCopy(RawData, i * ScannerBase.LineLength, HeaderData, i * header, header);
                Buffer.BlockCopy(RawData, i * ScannerBase.LineLength + header, data, i * channels, channels);
            }
            RawData = data;
        }

        /// <summary>
        /// Draws a filtered set as a picture (x = scan line, y = channel) with one palette per
        /// 64-channel bank, each pixel the highest value of 'scale' lines. Values under the
        /// threshold take the palette's first colour. The picture is kept until
        /// ClearTextureCache.
        /// </summary>
        public void GenerateTexture(List<Color[]> colours, int scale, FilterSandbox.FilteredSet set, int threshold)
        {
            if (filterSandbox == null || colours == null || colours.Count == 0)
                return;
            var data = filterSandbox.GetData(set);
            scale = Math.Max(1, scale);
            int lines = data.GetLength(0), channels = data.GetLength(1);
            var bitmap = new Bitmap(Math.Max(1, (lines + scale - 1) / scale), Math.Max(1, channels));
            for (var x = 0; x < lines; x += scale)
                for (var y = 0; y < channels; y++)
                {
                    var value = 0;
                    for (var i = x; i < Math.Min(lines, x + scale); i++)
                        value = Math.Max(value, data[i, y]);
                    var palette = colours[Math.Min(colours.Count - 1, y / 64)];
                    bitmap.SetPixel(x / scale, y, palette[value < threshold ? 0 : Math.Min(value, palette.Length - 1)]);
                }
            if (textureCache == null)
                textureCache = new Dictionary<string, Bitmap>();
            Bitmap old;
            if (textureCache.TryGetValue(set.ToString(), out old))
                old.Dispose();
            textureCache[set.ToString()] = bitmap;
        }

        /// <summary>
        /// The picture GenerateTexture last made of a filtered set, or null.
        /// </summary>
        public Bitmap GetTexture(FilterSandbox.FilteredSet set)
        {
            Bitmap bitmap = null;
            textureCache?.TryGetValue(set.ToString(), out bitmap);
            return bitmap;
        }

        public void ClearTextureCache()
        {
            if (textureCache == null)
                return;
            foreach (var bitmap in textureCache.Values)
                bitmap.Dispose();
            textureCache = null;
        }

        /// <summary>
        /// The area this pass covered, in the plate's normal coordinates.
        /// </summary>
        public GraphicsPath GetScannedArea(Track track, Plate plate)
        {
            var direction = track.GetDirection();
            direction.Normalize();
            var side = new PointF(-direction.Y * track.Width / 2f, direction.X * track.Width / 2f);
            var from = (float)(Reverse ? StartX - ScannedLength : StartX);
            var to = (float)(Reverse ? StartX : StartX + ScannedLength);
            Func<float, PointF> along = d => new PointF(track.Position.X + direction.X * d, track.Position.Y + direction.Y * d);
            var a = along(from);
            var b = along(to);
            var path = new GraphicsPath();
            path.AddPolygon(new[]
            {
                new PointF(a.X + side.X, a.Y + side.Y),
                new PointF(b.X + side.X, b.Y + side.Y),
                new PointF(b.X - side.X, b.Y - side.Y),
                new PointF(a.X - side.X, a.Y - side.Y)
            });
            return path;
        }

        /// <summary>
        /// The raw data cell (X = scan line, Y = channel of the first 64-channel block) under a
        /// point given in track coordinates (X along the track, Y across it from 0 to the track
        /// width); (-1, -1) where this pass did not cover it.
        /// </summary>
        public Point GetDataPoint(Point trackLocation, Plate plate, Track track)
        {
            if (RawData == null || trackLocation.Y < 0 || trackLocation.Y >= track.Width)
                return new Point(-1, -1);
            var line = LineAt(trackLocation.X);
            if (line < 0 || line >= RawData.GetLength(0))
                return new Point(-1, -1);
            var header = Math.Max(0, RawData.GetLength(1) - 256);
            return new Point(line, header + trackLocation.Y * 64 / track.Width);
        }

        /// <summary>
        /// The scan line at a distance along the track, or -1 outside this pass.
        /// </summary>
        private int LineAt(double distance)
        {
            var step = 2 * EncoderRatio;
            if (step <= 0)
                return -1;
            var offset = Reverse ? StartX - distance : distance - StartX;
            if (offset < 0)
                return -1;
            return (int)(offset / step);
        }

        /// <summary>
        /// The (line, sensor 0..63) cells of the filtered data within halfSize of a point of the
        /// plate (normal coordinates).
        /// </summary>
        internal IEnumerable<Point> GetCells(Track track, PointF locationOnPlate, float halfSize, int lines)
        {
            var direction = track.GetDirection();
            var length = direction.Length();
            if (length <= 0 || track.Width <= 0)
                yield break;
            direction.Normalize();
            float dx = locationOnPlate.X - track.Position.X, dy = locationOnPlate.Y - track.Position.Y;
            var along = dx * direction.X + dy * direction.Y;
            var across = -dx * direction.Y + dy * direction.X + track.Width / 2f;
            for (var a = along - halfSize; a <= along + halfSize; a += Math.Max(1f, halfSize))
                for (var c = across - halfSize; c <= across + halfSize; c += Math.Max(1f, halfSize))
                {
                    if (c < 0 || c >= track.Width)
                        continue;
                    var line = LineAt(a);
                    if (line < 0 || line >= lines)
                        continue;
                    yield return new Point(line, (int)(c * 64 / track.Width));
                }
        }
    }
}
