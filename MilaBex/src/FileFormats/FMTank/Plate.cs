/*
 * Describes one tank plate for scanning. The base class supplies an outline, places parallel scan
 * tracks inside it, and answers reading, coverage and percentage queries; the annular, rectangular
 * and calibration subclasses supply their own outline, track count and mirroring matrix.
 * GetNormalPath builds each outline in a normal frame, and GetMatrix moves it into the layout
 * frame. Track layout works in the normal frame, while coverage sends both the plate and the
 * scanned areas through GetMatrix. Tracks are left out of the plate's binary serialization:
 * SaveTracks and LoadTracks keep one binary file per track next to the plate, and LoadTracks
 * rebuilds missing or unreadable files from the current geometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Linq;
using System.Diagnostics;
using MilaBex;
using static MilaBex.SignalProcessing.FilterSandbox;
using MilaBex.SignalProcessing;
using MilaBex.Devices.MFL;

namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// Base Plate class
    /// </summary>
    [Serializable]
    public class Plate : IPlate, ICloneable
    {
        /// <summary>
        /// Holds the calibration peaks that CalculatePercentage reads; PeaksList[set] needs at
        /// least four ascending entries.
        /// </summary>
        public ConfigDetails Calibration;       //serialize
        /// <summary>
        /// Set by an importer: the plate's turn on the layout, in radians.
        /// </summary>
        [NonSerialized]
        public float Rotation;
        [NonSerialized()]
        [XmlIgnore]
        public List<ProveUp> ProveUps = new List<ProveUp>();       //ignore serialize

        /// <summary>
        /// Decides the direction of each track in TrackFromDatum: in Raster mode, odd-numbered
        /// tracks run back from the far side.
        /// </summary>
        public ScanMode Mode;                   //serialize
        public int Thickness;                   //serialize
        public int Coating;                     //serialize
        /// <summary>
        /// CreateTrackPaths overwrites this on every call, and GetTrackY and GetTracksRequired read
        /// it afterwards. Layout calls made before any generation use whatever value was
        /// serialized.
        /// </summary>
        public int Overlap;                     //serialize

        public DCFilter.FilterType CoatingFilter;
        [NonSerialized()]
        [XmlIgnore]
        public bool Modified = false;

        public PlateOrientation Orientation;    //serialize
        /// <summary>
        /// Track height in plate units. GetTrackY centres a narrower track inside a 300-unit slot,
        /// so a width of 200 shifts each track down by (300 - 200) / 2 = 50.
        /// </summary>
        public int DefaultTrackWidth = 300;
        /// <summary>
        /// A band this wide is kept clear along the plate outline; track ends are also pushed this
        /// far beyond the track rectangle.
        /// </summary>
        public int ScanMargin = 10;
        public PointF Position;


        /// <summary>
        /// Kept out of binary serialization of the plate; SaveTracks and LoadTracks store it as
        /// separate per-track files.
        /// </summary>
        [NonSerialized()]
        public List<Track> Tracks = new List<Track>();

        public int FileVersionNumber;

        /// <summary>
        /// Volatile so that reads from another thread see the latest write; GetGridReading passes
        /// it to each track.
        /// </summary>
        private volatile int _AssociatedCalibrationIndex;
        public int AssociatedCalibrationIndex
        {
            get { return _AssociatedCalibrationIndex; }
            set { _AssociatedCalibrationIndex = value; }

        }

        public PlateReference Reference;

        [XmlIgnore]
        public virtual string PositionS
        {
            get { return string.Format("{0}, {1}", Position.X, Position.Y); }
            // The setter discards its value; the text is only derived from Position.
            set {; }
        }
        [XmlIgnore]
        protected int _defectMax;

        public virtual int DefectMax
        {
            get { return _defectMax; }
            set { _defectMax = value; }
        }

        /// <summary>
        /// The sets argument is not read; each track computes its own maximum. Appending
        /// int.MinValue lets Max run on an empty list, so a plate with no tracks reports
        /// int.MinValue.
        /// </summary>
        public virtual void CalculateMaxDefect(Devices.MFL.MFLCalibrationPeaks[] sets)
        {


            _defectMax = Tracks
                .Select(tr => tr.CalculateMaxDefect())
                .Concat(new[] { int.MinValue })
                .Max();
        }

        [XmlIgnore]
        protected int _defectMin;

        public virtual int DefectMin
        {
            get { return _defectMin; }
            set { _defectMin = value; }
        }

        public virtual void CalculateMinDefect(Devices.MFL.MFLCalibrationPeaks[] sets)
        {
            // Mirrors CalculateMaxDefect: the appended int.MaxValue keeps Min defined when there
            // are no tracks, and that value is the result in that case.
            _defectMin = Tracks
                .Select(tr => tr.CalculateMinDefect())
                .Concat(new[] { int.MaxValue })
                .Min();

        }

        [XmlIgnore]
        protected int _covered;

        public virtual int Covered
        {
            get { return _covered; }
            set { _covered = value; }
        }

        /// <summary>
        /// Counts black pixels in a bitmap made by new Bitmap(w, h), which is 32 bits per pixel, so
        /// the stride has no padding and every fourth byte is a pixel's blue channel. White pixels
        /// have blue 255 and black pixels have blue 0, so a zero blue byte marks a pixel still
        /// black.
        /// </summary>
        private int AreaFromBmp(ref Bitmap bmp)
        {
            int blackPixels = 0;
            Rectangle bounds = new Rectangle(0, 0, bmp.Width, bmp.Height);

            BitmapData bmpData =
                bmp.LockBits(bounds, ImageLockMode.ReadOnly,
                bmp.PixelFormat);

            IntPtr ptr = bmpData.Scan0;

            int bytes = Math.Abs(bmpData.Stride) * bmp.Height;
            byte[] rgbValues = new byte[bytes];

            Marshal.Copy(ptr, rgbValues, 0, bytes);

            for (int i = 0; i < rgbValues.Length; i += 4)
            {
                if (rgbValues[i] == 0)
                {
                    blackPixels++;
                }
            }
            bmp.UnlockBits(bmpData);
            bmpData = null;
            rgbValues = null;
            return blackPixels;
        }

        /// <summary>
        /// Measures the percentage of the plate area that scanned segments cover. The method draws
        /// the plate black on a white bitmap and counts the black pixels, then paints every
        /// segment's scanned area white and counts again. For example, 200000 plate pixels with
        /// 50000 left black gives round(150000 * 100 / 200000) = 75.
        /// </summary>
        public virtual void CalculateCovered()
        {
            _covered = 0;
            System.Drawing.Drawing2D.GraphicsPath path = GetPath();
            if (path == null)
            {
                return;
            }
            RectangleF plateBound = path.GetBounds();
            float maxRawDimension = Math.Max(plateBound.Width, plateBound.Height);
            // Scales the outline so that its longer side spans 1000 pixels; a 2000 by 500 plate
            // becomes a 1000 by 250 bitmap.
            float scale = 1000.0f / maxRawDimension;
            Bitmap bmp = new Bitmap((int)(plateBound.Width * scale), (int)(plateBound.Height * scale));
            Graphics bmpGraphics = Graphics.FromImage(bmp);


            System.Drawing.Drawing2D.Matrix boundMatrix = new System.Drawing.Drawing2D.Matrix();
            boundMatrix.Scale(1000.0f / maxRawDimension, 1000.0f / maxRawDimension);
            // Matrix calls prepend by default, so points are first shifted so the bounds start at
            // the origin and then scaled, keeping the shape inside the bitmap.
            boundMatrix.Translate(-plateBound.Left, -plateBound.Top);
            path.Transform(boundMatrix);


            bmpGraphics.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);

            bmpGraphics.FillPath(Brushes.Black, path);

            if (Tracks == null)  // If there are no tracks.
            {
                _covered = 0;
                bmpGraphics.Dispose();
                bmp.Dispose();
                return;
            }

            // Taken before any track is painted, so this is the whole plate area in pixels; an
            // outline too thin to fill any pixel yields 0 coverage instead of a division by zero.
            int allPixelsArea = AreaFromBmp(ref bmp);

            if (allPixelsArea == 0)
            {
                _covered = 0;
                bmpGraphics.Dispose();
                bmp.Dispose();
                return;
            }

            foreach (Track tr in Tracks)
            {
                if (tr.Segments != null)
                {
                    foreach (TrackDataSet tds in tr.Segments)
                    {
                        System.Drawing.Drawing2D.GraphicsPath scannedPath = tds.GetScannedArea(tr, this);
                        // Scanned areas come in the normal frame, so they get the same GetMatrix
                        // and bound scaling as the plate path to line up with it on the bitmap.
                        scannedPath.Transform(GetMatrix());
                        scannedPath.Transform(boundMatrix);
                        bmpGraphics.FillPath(Brushes.White, scannedPath);
                    }
                }
            }
            int noscannedPixelsArea = AreaFromBmp(ref bmp);

            _covered = (int)Math.Round((((allPixelsArea - noscannedPixelsArea) * 100.0) / allPixelsArea));
            bmpGraphics.Dispose();
            bmp.Dispose();
        }


        /// <summary>
        /// The base plate has no name, and setting it does nothing; subclasses build the name from
        /// their numbering fields.
        /// </summary>
        public virtual string Name
        {
            get { return string.Empty; }
            set { ; }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the Tracks, ProveUps and Calibration
        /// objects with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Returns the outline in the layout frame. A null normal path, such as an annular plate
        /// whose arc cannot be drawn, is passed on unchanged.
        /// </summary>
        public virtual System.Drawing.Drawing2D.GraphicsPath GetPath()
        {
            System.Drawing.Drawing2D.GraphicsPath path = GetNormalPath();
            if(path == null)
            {
                return path;
            }
            path.Transform(GetMatrix());
            return path;
        }

        /// <summary>
        /// Subclasses replace this outline; the base shape is a 10 by 10 square at the origin.
        /// </summary>
        public virtual System.Drawing.Drawing2D.GraphicsPath GetNormalPath()
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddRectangle(new Rectangle(0, 0, 10, 10));
            return path;
        }

        public virtual System.Drawing.Drawing2D.Matrix GetMatrix()
        {
            return new System.Drawing.Drawing2D.Matrix();
        }

        public virtual int GetTracksRequired()
        {
            return 0;
        }

        public virtual System.Drawing.Point GetReferencePoint()
        {
            return new System.Drawing.Point(0, 0);
        }

        public virtual bool IsReferenceSupported(PlateReference reference)
        {
            return true;
        }

        public virtual bool UseTankDatum()
        {
            return false;
        }

        /// <summary>
        /// Places each track one pitch (track width minus overlap) below the previous one, starting
        /// at the margin. With margin 10, width 300 and overlap 50, track 0 sits at 10 and track 2
        /// at 10 + 2 * 250 = 510.
        /// </summary>
        public virtual float GetTrackY(int trackNumber)
        {
            return ScanMargin + trackNumber * (DefaultTrackWidth - Overlap) + (300 - DefaultTrackWidth) / 2;
        }

        public virtual bool IsTransverseSupported()
        {
            return true;
        }

        public virtual PointF GetMinTransversePos()
        {
            return new PointF(0, 0);
        }

        public virtual PointF GetMaxTransversePos()
        {
            return new PointF(0, 0);
        }

        public virtual Track GetTransverseTrack(float xPosition)
        {
            return null;
        }

        /// <summary>
        /// Takes the highest raw reading any track gives at the point, starting from
        /// double.MinValue, then converts it through the chosen peak set.
        /// </summary>
        public double GetReading(PointF locationOnPlate, int set, MilaBex.Devices.MFL.MFLCalibrationPeaks[] peakData)
        {
            double val = double.MinValue;
            foreach (Track t in Tracks)
            {
                if (t.GetReading(locationOnPlate, this, 2) > val)
                {
                    val = t.GetReading(locationOnPlate, this, 2);
                }
            }
            val = peakData[set].GetPercentage(val, true);

            return val;
        }

        public double GetGridReading(PointF locationOnPlate, int set, ConfigDetails peakData, MilaBex.SignalProcessing.FilterSandbox.FilteredSet filterSet)
        {
            float sampleSize = 15;

            // Folds every track's grid reading into their maximum. With no tracks the result stays
            // at double.MinValue, and the clamp below then turns it into 0.
            double max = Tracks.Aggregate(double.MinValue, (current, t) => Math.Max(t.GetGridReading(locationOnPlate, this, set, filterSet, AssociatedCalibrationIndex, sampleSize), current));

            return Math.Min(255, Math.Max(0, max));
        }

        /// <summary>
        /// Keeps the sign separate: a negative source is converted as its magnitude and then
        /// negated, so -25 gives the negative of the value for 25.
        /// </summary>
        public double GetPercentage(double source, int set)
        {
            if (source < 0)
            {
                return (CalculatePercentage((source * -1), set) * -1);
            }
            else
            {
                return CalculatePercentage(source, set);
            }
        }

        /// <summary>
        /// Maps a non-negative signal onto a 0 to 1 scale split into five bands of 0.2, with the
        /// four calibration peaks as band edges. Within a band the position is linear: with peaks
        /// 10, 20, 30, 40, a source of 25 gives 0.2 * (5 / 10) + 0.4 = 0.5.
        /// </summary>
        private double CalculatePercentage(double source, int set)
        {
            float result;
            float min = 0.0f;
            float max = 0.0f;

            double percentageBaseline = 0;


            if (source < Calibration.PeaksList[set][0])
            {
                min = 0;
                max = Calibration.PeaksList[set][0];
            }
            else if (source >= Calibration.PeaksList[set][0] && source < Calibration.PeaksList[set][1])
            {
                min = Calibration.PeaksList[set][0];
                max = Calibration.PeaksList[set][1];
                percentageBaseline = 0.2f;
            }
            else if (source >= Calibration.PeaksList[set][1] && source < Calibration.PeaksList[set][2])
            {
                min = Calibration.PeaksList[set][1];
                max = Calibration.PeaksList[set][2];
                percentageBaseline = 0.4f;
            }
            else if (source >= Calibration.PeaksList[set][2] && source < Calibration.PeaksList[set][3])
            {
                min = Calibration.PeaksList[set][2];
                max = Calibration.PeaksList[set][3];
                percentageBaseline = 0.6f;
            }
            else if (source >= Calibration.PeaksList[set][3])
            {
                min = Calibration.PeaksList[set][3];
                // Above the last peak the band is given the same width as the one below it, so
                // with peaks 30 and 40 a source of 45 gives 0.8 + 0.2 * 0.5 = 0.9.
                max = Calibration.PeaksList[set][3] + (Calibration.PeaksList[set][3] - Calibration.PeaksList[set][2]);
                percentageBaseline = 0.8f;
            }

            result = (float)((source - min) / (max - min));
            result = (float)(0.2f * result + percentageBaseline);
            if (result > 100)
            {
                result = 100;
            }
            if (result < 0)
            {
                result = 0;
            }
            return result;

        }

        /// <summary>
        /// In Raster mode even tracks start at the datum and odd ones start at the far end; every
        /// other mode starts every track at the datum.
        /// </summary>
        public virtual bool TrackFromDatum(int trackNumber)
        {
            switch (Mode)
            {
                case ScanMode.Raster:
                    if (trackNumber % 2 == 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true ;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Replaces Tracks with freshly built empty tracks, so any scanned segments on the old list
        /// are no longer reached through this plate.
        /// </summary>
        public virtual void GenerateTracks(ref Graphics g, int overlap)
        {
            List<System.Drawing.Drawing2D.GraphicsPath> paths = CreateTrackPaths(ref g, overlap);

            Tracks = CreateTracks(paths);
        }

        /// <summary>
        /// Builds one horizontal rectangle per track in the normal frame. Each rectangle spans the
        /// plate's usable interior at that height: the plate minus a ScanMargin band along its
        /// outline. A track whose strip leaves no width is dropped, so the returned list can be
        /// shorter than GetTracksRequired.
        /// </summary>
        private List<System.Drawing.Drawing2D.GraphicsPath> CreateTrackPaths(ref Graphics g, int overlap)
        {
            List<System.Drawing.Drawing2D.GraphicsPath> paths = new List<System.Drawing.Drawing2D.GraphicsPath>();

            System.Drawing.Drawing2D.GraphicsPath normalPath = GetNormalPath();
            if (normalPath == null)
            {
                return paths;
            }
            System.Drawing.Drawing2D.GraphicsPath normalPathScan = (System.Drawing.Drawing2D.GraphicsPath)normalPath.Clone();
            Overlap = overlap;
            // The presence of the Mono.Runtime type identifies the Mono runtime, which takes the
            // bitmap route.
            if (Type.GetType("Mono.Runtime") != null)
            {
                return CreateTrackPathsOnBitmap(normalPath);
            }
            // A pen of width 2 * ScanMargin widens the outline by ScanMargin on each side;
            // removing that band from the plate region below leaves the area a track may use.
            normalPathScan.Widen(new Pen(Brushes.Black, (2 * ScanMargin)));
            Region rgn = new Region(normalPath);
            // Left half of the plate's bounding box, used to tell apart the parts of a strip that
            // fall outside the plate on the left and on the right.
            Region leftRegion = new Region(new RectangleF(rgn.GetBounds(g).Location, new SizeF(rgn.GetBounds(g).Width / 2, rgn.GetBounds(g).Height)));
            rgn.Exclude(normalPathScan);
            System.Drawing.Drawing2D.GraphicsPath pth = new System.Drawing.Drawing2D.GraphicsPath();
            for (int i = 0; i < GetTracksRequired(); i++)
            {
                Region trackRgn;
                try
                {
                    System.Drawing.RectangleF bounds11 = rgn.GetBounds(g);
                    trackRgn = new Region(new RectangleF(
                        bounds11.Left,            //x
                        GetTrackY(i),   //y
                        rgn.GetBounds(g).Width,         //width
                        DefaultTrackWidth         //height
                        ));
                }
                catch (SystemException)
                {
                    // A failure while measuring the region ends the loop, keeping the tracks
                    // already built.
                    break;
                }

                Region leftTrack = trackRgn.Clone();    //on the left side
                Region rightTrack = trackRgn.Clone();   //on the right side

                // Each half holds the pieces of the strip that lie outside the usable area on its
                // side.
                leftTrack.Intersect(leftRegion);
                rightTrack.Exclude(leftRegion);

                leftTrack.Exclude(rgn);
                rightTrack.Exclude(rgn);

                // Cutting away the bounding box of each outside piece trims the strip to the span
                // between the innermost outside pixels on the left and on the right, so a slanted
                // edge shortens the whole track to its narrowest point.
                trackRgn.Exclude(new RectangleF(
                        leftTrack.GetBounds(g).Left,      //x
                        trackRgn.GetBounds(g).Top,        //y
                        leftTrack.GetBounds(g).Width,     //width
                        trackRgn.GetBounds(g).Height      //height
                        ));
                trackRgn.Exclude(new RectangleF(
                        rightTrack.GetBounds(g).Left,     //x
                        trackRgn.GetBounds(g).Top,        //y
                        rightTrack.GetBounds(g).Width,    //width
                        trackRgn.GetBounds(g).Height      //height
                        ));

                pth = new System.Drawing.Drawing2D.GraphicsPath();

                System.Drawing.RectangleF bounds = trackRgn.GetBounds(g);
                // An empty or degenerate strip adds no path, which shifts the index of later paths
                // and so their FromDatum parity in CreateTracks.
                if (bounds.Width >= float.Epsilon && bounds.Height >= float.Epsilon)
                {
                    pth.AddRectangle(bounds);
                    paths.Add(pth);
                }
            }
            return paths;
        }

        /// <summary>
        /// The tracks of CreateTrackPaths worked out on a 1 mm bitmap: under Mono, libgdiplus leaves
        /// GraphicsPath.Widen undone and refuses path regions over about 2 m².
        /// </summary>
        private List<System.Drawing.Drawing2D.GraphicsPath> CreateTrackPathsOnBitmap(System.Drawing.Drawing2D.GraphicsPath normalPath)
        {
            List<System.Drawing.Drawing2D.GraphicsPath> paths = new List<System.Drawing.Drawing2D.GraphicsPath>();
            RectangleF plateBounds = normalPath.GetBounds();
            int left = (int)Math.Floor(plateBounds.Left), top = (int)Math.Floor(plateBounds.Top);
            // One pixel per plate unit, with a spare pixel so that the rounded-up right and bottom
            // edges still fall on the bitmap.
            int width = (int)Math.Ceiling(plateBounds.Right) - left + 1, height = (int)Math.Ceiling(plateBounds.Bottom) - top + 1;
            int[] pixels = new int[width * height];
            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics bg = Graphics.FromImage(bmp))
                using (Pen outline = new Pen(Color.White, 2 * ScanMargin))
                {
                    bg.Clear(Color.White);
                    bg.TranslateTransform(-left, -top);
                    bg.FillPath(Brushes.Black, normalPath);
                    bg.DrawPath(outline, normalPath);  //the plate less its widened outline
                }
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                bmp.UnlockBits(data);
            }
            // A pixel counts as usable when its blue byte, the low byte of the ARGB value, is
            // dark. Rows above or below the bitmap count as outside, so a track reaching past the
            // plate is trimmed as well.
            Func<int, int, bool> inside = (x, y) => y >= 0 && y < height && (pixels[y * width + x] & 0xFF) < 128;
            // The horizontal extent of all usable pixels becomes the widest span any track can
            // have; maxX stays -1 when no pixel is usable, and then no track is built.
            int minX = width, maxX = -1;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (inside(x, y)) { minX = Math.Min(minX, x); maxX = Math.Max(maxX, x); }
            // The plate's centre line in bitmap columns, used to decide whether an outside pixel
            // trims a track from the left or from the right.
            float middle = plateBounds.Left + plateBounds.Width / 2 - left;
            for (int i = 0; i < GetTracksRequired() && maxX >= 0; i++)
            {
                float trackY = GetTrackY(i);
                int from = minX, to = maxX + 1;    //the track less what lies outside on the left and on the right
                for (int y = (int)Math.Floor(trackY) - top; y < (int)Math.Ceiling(trackY + DefaultTrackWidth) - top; y++)
                    for (int x = minX; x <= maxX; x++)
                        if (!inside(x, y))
                        {
                            // For example, with minX 10, maxX 990 and the middle at 500, an
                            // outside pixel at x = 40 moves from to 41, and one at x = 950 moves
                            // to to 950, leaving a 909-pixel track.
                            if (x < middle) from = Math.Max(from, x + 1); else to = Math.Min(to, x);
                        }
                if (to > from)
                {
                    System.Drawing.Drawing2D.GraphicsPath pth = new System.Drawing.Drawing2D.GraphicsPath();
                    // Adding left back converts bitmap columns to plate units; the height stays
                    // the full track width from GetTrackY.
                    pth.AddRectangle(new RectangleF(from + left, trackY, to - from, DefaultTrackWidth));
                    paths.Add(pth);
                }
            }
            return paths;
        }

        /// <summary>
        /// Turns each path into a track whose start and end lie on the path's vertical centre line,
        /// extended by ScanMargin past both ends. Direction comes from TrackFromDatum using the
        /// path's index in the list.
        /// </summary>
        private List<Track> CreateTracks(List<System.Drawing.Drawing2D.GraphicsPath> paths)
        {
            List<Track> tracks = new List<Track>();

            for (int i = 0; i < paths.Count; i++)
            {
                Track track = new Track();
                track.Width = DefaultTrackWidth;
                RectangleF bounds = paths[i].GetBounds();

                track.FromDatum = TrackFromDatum(i);

                if (track.FromDatum)
                {
                    // For example, bounds from x 20 to 980 and y 10 to 310 with margin 10 give a
                    // start of (10, 160) and an end of (990, 160); a reversed track swaps the two.
                    track.Position = new System.Drawing.PointF(bounds.Left - ScanMargin, (bounds.Top + bounds.Bottom) / 2);
                    track.End = new PointF(bounds.Right + ScanMargin, (bounds.Top + bounds.Bottom) / 2);
                }
                else
                {
                    track.Position = new System.Drawing.PointF(bounds.Right + ScanMargin, (bounds.Top + bounds.Bottom) / 2);
                    track.End = new PointF(bounds.Left - ScanMargin, (bounds.Top + bounds.Bottom) / 2);
                }

                tracks.Add(track);
            }

            return tracks;
        }

        /// <summary>
        /// Returns one reading per track that has segments and whose band contains the point, or
        /// null (not an empty array) when none does. The first pass collects the matching track
        /// numbers, and the second fills in track-relative location and raw value.
        /// </summary>
        public DataReading[] GetReading(Point plateLocation, Point trackLocation, int trackWidth)
        {
            List<DataReading> returnReadings = null;
            for (int i = 0; i < Tracks.Count; i++)
            {
                if (Tracks[i].Segments.Count > 0)
                {
                    if (TrackCoordinateChecker(i, plateLocation, trackWidth))
                    {
                        if (returnReadings == null)
                        {
                            returnReadings = new List<DataReading>();
                        }
                        DataReading dataR = new DataReading() { TrackNumber = i };
                        returnReadings.Add(dataR);
                    }
                }
            }
            if (returnReadings != null)
            {
                if (returnReadings.Count != 0)
                {

                    for (int i = 0; i < returnReadings.Count; i++)
                    {
                        DataReading reading = new DataReading();
                        reading.TrackNumber = returnReadings[i].TrackNumber;
                        reading.TrackLevelLocation = GetTrackCoordinates(returnReadings[i].TrackNumber, plateLocation, trackWidth);
                        Point dataPoint;
                        // Every segment is tried, so when several segments contain the location
                        // the last one in the list sets the reading.
                        foreach (TrackDataSet tds in Tracks[reading.TrackNumber].Segments)
                        {
                            dataPoint = tds.GetDataPoint(reading.TrackLevelLocation, this, Tracks[reading.TrackNumber]);
                            if (dataPoint != new Point(-1, -1))
                            {
                                // A reversed segment stores its samples in the opposite order
                                // along the track, so its column index is counted back from the
                                // scanned length.
                                reading.Reading = tds.Reverse ? tds.RawData[(int)tds.ScannedLength - dataPoint.X, dataPoint.Y] : tds.RawData[dataPoint.X, dataPoint.Y];
                                //Checks if the dataSet is reversed to ensure the correct reading is pulled
                            }
                        }
                        returnReadings[i] = reading;
                    }
                }
            }
            return returnReadings != null ? returnReadings.ToArray() : null;
        }

        /// <summary>
        /// The segment's rectangle begins at its StartX, is ScannedLength long and is trackWidth
        /// tall, centred on the track's Y.
        /// </summary>
        public bool SegmentCoordinateChecker(TrackDataSet segment, Point trackLocation, int track, int trackWidth)
        {

            Rectangle checkTrackBound =
                new Rectangle(
                (int)segment.StartX,
                (int)Tracks[track].Position.Y - (trackWidth / 2),
                (int)segment.ScannedLength,
                trackWidth);

            return checkTrackBound.Contains(trackLocation.X, trackLocation.Y);
        }

        public bool TrackCoordinateChecker(int track, Point location, int trackWidth)
        {
            // Min and Abs let tracks that run right to left, with their start past their end,
            // produce the same rectangle as forward tracks.
            Rectangle checkTrackBound =
                new Rectangle(
                Math.Min((int)Tracks[track].Position.X, (int)Tracks[track].End.X),
                (int)Tracks[track].Position.Y - (trackWidth / 2),
                Math.Abs((int)Tracks[track].End.X - (int)Tracks[track].Position.X),
                trackWidth);

            return checkTrackBound.Contains(location.X, location.Y);
        }

        /// <summary>
        /// Gives the point relative to the track start, with Y measured from the top edge of the
        /// band. A start of (10, 160), width 300 and a point (110, 100) give (100, 90).
        /// </summary>
        public Point GetTrackCoordinates(int track, Point plateLocation, int trackWidth)
        {
            return new Point(plateLocation.X - (int)Tracks[track].Position.X, plateLocation.Y - (int)Tracks[track].Position.Y + (trackWidth / 2));
        }

        /// <summary>
        /// Runs pre-save processing on every segment's filter sandbox before writing, then writes
        /// one file per track named plate_index_.fm3track; the extension argument carries its own
        /// dot after the trailing underscore.
        /// </summary>
        public void SaveTracks(string plate)
        {
            Stopwatch swSave = new Stopwatch();
            swSave.Start();
            for (int i = 0; i < this.Tracks.Count; i++)
            {
                foreach (TrackDataSet td in Tracks[i].Segments)
                {
                    td.filterSandbox.PreSaveProcessing();
                }
                BinarySerialize.Save(string.Format("{0}_{1}_{2}", plate, i, ".fm3track"), this.Tracks[i]);
            }
            swSave.Stop();
        }

        /// <summary>
        /// Reads the track index from a name such as name_3_.fm3track. After the plate text and
        /// extension are removed, the piece after the first underscore is parsed, so a name with
        /// any other layout throws from int.Parse.
        /// </summary>
        private int GetTrackFromFileName(string plate, string filename)
        {
            FileInfo file = new FileInfo(filename);
            filename = file.Name;
            filename = filename.Replace(plate, "");
            filename = filename.Replace(".fm3track", "");
            filename = filename.Split('_')[1];
            return int.Parse(filename);
        }

        /// <summary>
        /// Reads tracks from the plate's directory in index order. Missing indices are filled with
        /// tracks built from the current geometry and saved first, so the later read sees a
        /// complete set. A file that fails to load is renamed, replaced by a rebuilt track and
        /// reported to the user before it is read again.
        /// </summary>
        public void LoadTracks(string plate)
        {
            DirectoryInfo directInfo = new DirectoryInfo(plate);
            if (directInfo.Parent != null)
            {
                string directory = directInfo.Parent.FullName;

                if (!Directory.Exists(directory))
                    return;//No tracks previously existed


                string[] files = Directory.GetFiles(directory, "*.fm3track");
                List<System.Drawing.Drawing2D.GraphicsPath> paths = null;
                List<Track> newTracks = null;
                //Missing files will cause load issues, so fill them in here first.
                Panel p = new Panel();
                // A throwaway panel provides the Graphics object that CreateTrackPaths needs to
                // measure regions.
                Graphics g = p.CreateGraphics();
                paths = CreateTrackPaths(ref g, this.Overlap);
                newTracks = CreateTracks(paths);
                g.Dispose();
                p.Dispose();

                // Starts with every index the geometry expects, then strikes off each one a file
                // already covers; what remains is written from the fresh tracks.
                HashSet<int> trackCollectionCheck = new HashSet<int>();
                for (int i = 0; i < newTracks.Count; i++)
                {
                    trackCollectionCheck.Add(i);
                }

                foreach (string s in files)
                {
                    trackCollectionCheck.Remove(this.GetTrackFromFileName(plate, s));
                }

                foreach (int i in trackCollectionCheck)
                {
                    BinarySerialize.Save(String.Format("{0}_{1}_{2}", plate, i, ".fm3track"), newTracks[i]);
                }

                files = Directory.GetFiles(directory, "*.fm3track");

                Tracks = new List<Track>();

                List<string> fList = files.ToList();
                // The sort uses the parsed number and not the text, so track 10 comes after track
                // 9 and list positions match track indices.
                fList.Sort((x, y) => this.GetTrackFromFileName(plate, x).CompareTo(this.GetTrackFromFileName(plate, y)));

                foreach (string s in fList)
                {
                    Track t;
                    try
                    {
                        t = BinarySerialize.Load<Track>(s);
                    }
                    catch (Exception)
                    {
                        t = null;
                    }

                    if (t == null)
                    {
                        FixCorruptedFile(s, plate);
                        //Renames the corrupted file, then creates a new track and saves it.
                        System.Windows.Forms.MessageBox.Show(Icons.Plate_LoadTracks_Track_corrupted__clearing_corruption_from_plate_data, Icons.Plate_LoadTracks_Corrupted_file_error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        t = BinarySerialize.Load<Track>(s);
                    }

                    Tracks.Add(t);
                }
            }
        }

        /// <summary>
        /// Strips the extension and the underscore before it, so dir/name_3_.fm3track is moved to
        /// dir/name_3_ followed by a timestamp and .corrupted. A rebuilt track is then saved under
        /// the original name, or an empty Track when the index is past what the geometry yields.
        /// </summary>
        private void FixCorruptedFile(string trk, string plate)
        {
            string fileName = trk.Substring(0, trk.Length - ".fm3track".Length -1);
            string corruptedDelimiter = "_";

            string nextFile = fileName + corruptedDelimiter + DateTime.Now.ToString("yyyy-MM-dd_H_mm_ss") + ".corrupted";
            if(System.IO.File.Exists(trk))
                System.IO.File.Move(trk, nextFile);

            Panel p = new Panel();
            Graphics g = p.CreateGraphics();
            List<System.Drawing.Drawing2D.GraphicsPath> paths = CreateTrackPaths(ref g, this.Overlap);             
            List<Track> newTracks = CreateTracks(paths);
            g.Dispose();
            p.Dispose();
            int count = this.GetTrackFromFileName(plate, trk);
            BinarySerialize.Save(String.Format("{0}_{1}_{2}", plate, count, ".fm3track"), count < newTracks.Count ? newTracks[count] : new Track());

        }

        /// <summary>
        /// A plate is empty when Tracks is null or no track holds any segment; tracks with no
        /// segments, or null entries, do not count as data.
        /// </summary>
        public bool IsEmpty()
        {
            if (Tracks != null)
            {
                foreach (Track t in Tracks)
                {
                    if (t != null && t.Segments != null && t.Segments.Count() > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        public float GetDefectSize(float p)
        {
            return p;
        }

        public enum PlateOrientation
        {
            Horizontal = 0,
            Vertical = 1,
            Longitudinal = 2,
            TopToLeft = 3,
        }

        public enum PlateReference
        {
            TopLeft = 0,
            TopRight = 1,
            BottomLeft = 2,
            BottomRight = 3,
            Centre = 4,
        }

        public enum ScanMode
        {
            Parallel = 0,
            Raster = 1,
            Advanced = 2,
            MFLOnly = 5,
        }
    }

    [Serializable]
    public class AnnularPlate : Plate
    {
        public int AnnularLength;
        public int BaseLength;
        public int Length;
        public int PlateNum;
        public int Width;

        public AnnularPlate()
        {
        }

        public override string PositionS
        {
            get
            {
                return string.Format("{0}", Position.X);
            }
            set
            {; }
        }

        public AnnularPlate(int PlateNum, int BaseLength, int AnnularLength, int Length, int Width)
            : base()
        {
            this.PlateNum = PlateNum;
            this.BaseLength = BaseLength;
            this.AnnularLength = AnnularLength;
            this.Length = Length;
            this.Width = Width;
            this.Orientation = PlateOrientation.Horizontal;
            this.Reference = PlateReference.BottomLeft;

            // Integer division is used here, so with Length 1000 and BaseLength 800 the half
            // difference 100 must stay below AnnularLength; equal lengths are rejected outright.
            if (((this.Length - this.BaseLength) / 2) >= this.AnnularLength || this.Length == this.BaseLength)
            {
                throw new Exception("Invalid Plate");
            }
        }

        public override string Name
        {
            get
            {
                return String.Format("A{0}", PlateNum);
            }
            set
            {; }
        }

        public override bool IsTransverseSupported()
        {
            return false;
        }

        /// <summary>
        /// Builds the annular outline: a flat base, two slanted sides of AnnularLength, and an
        /// outer arc through the top of both sides and through (BaseLength/2, Width). With
        /// BaseLength 800, Length 1000, AnnularLength 500 and Width 600, the sides reach x = 100
        /// outward at y ≈ 489.9. The arc's centre lands near (400, -590.4) with radius ≈ 1190.4.
        /// </summary>
        public override System.Drawing.Drawing2D.GraphicsPath GetNormalPath()
        {
            //Pythagoras' Theorem is used to calculate the length required to the trigonometric calculations
            double halfMiddleMinusNotch = (Length - BaseLength) / 2.0;
            // The sine of the angle and then the product give x equal to the half difference
            // itself, and y equal to the square root of AnnularLength squared minus that
            // difference squared.
            double angle = Math.Asin(halfMiddleMinusNotch / AnnularLength); //gets the angle
            float x = (float)(AnnularLength * Math.Sin(angle));
            float y = (float)(AnnularLength * Math.Cos(angle));

            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();

            List<System.Drawing.PointF> points = new List<PointF>();
            points.Add(new System.Drawing.PointF(-x, y));
            points.Add(new System.Drawing.PointF(0, 0));
            points.Add(new System.Drawing.PointF(BaseLength, 0));
            points.Add(new System.Drawing.PointF(BaseLength + x, y));

            //Calculate PointF(X and Y) of a circle with three points on the circumference on the notch
            PointF A = points[0];
            PointF M = new PointF(BaseLength / 2f, Width);
            PointF B = points[3];
            // Centre of the circle through the three points A, M and B, from the standard
            // circumcentre formula.
            PointF O = new PointF(
                (float)(0.5 * (((Math.Pow(A.X, 2) + Math.Pow(A.Y, 2)) * (B.Y - M.Y)) + ((Math.Pow(M.X, 2) + Math.Pow(M.Y, 2)) * (A.Y - B.Y)) + ((Math.Pow(B.X, 2) + Math.Pow(B.Y, 2)) * (M.Y - A.Y))) / ((A.X * (B.Y - M.Y)) + (M.X * (A.Y - B.Y)) + (B.X * (M.Y - A.Y)))),
                (float)(0.5 * (((Math.Pow(A.X, 2) + Math.Pow(A.Y, 2)) * (B.X - M.X)) + ((Math.Pow(M.X, 2) + Math.Pow(M.Y, 2)) * (A.X - B.X)) + ((Math.Pow(B.X, 2) + Math.Pow(B.Y, 2)) * (M.X - A.X))) / ((A.Y * (B.X - M.X)) + (M.Y * (A.X - B.X)) + (B.Y * (M.X - A.X)))));

            //Calculate radius and angle for drawing the rest of the circle requirement
            double radius = Math.Sqrt(Math.Pow(A.X - O.X, 2) + Math.Pow(A.Y - O.Y, 2));
            // Angle of the right side's top point from the centre; the arc sweeps from it to PI
            // minus it, passing through M at PI/2.
            double angleStart = Math.Acos((B.X - O.X) / radius);

            path.StartFigure();

            //if the circle fits inside the plate the arc is added, otherwise no plate outline is created

            if (M.Y > A.Y)
            {
                // Only the interior points from i = 1 to 99 are added: the end points are already
                // the side tops, and CloseFigure joins the last arc point back to the left side.
                for (int i = 1; i < (100); i++) //100 / divides the circle, can be edited
                {
                    PointF circlePoints = new PointF();
                    circlePoints.X = (float)(O.X + radius * Math.Cos(angleStart + (i / 100.0) * ((Math.PI) - (2 * angleStart))));
                    circlePoints.Y = (float)(O.Y + radius * Math.Sin(angleStart + (i / 100.0) * ((Math.PI) - (2 * angleStart))));
                    points.Add(circlePoints);
                }
                path.AddLines(points.ToArray());
            }
            else
            {
                // When Width does not reach past the side tops, no outline is produced. GetPath
                // then returns null, coverage stays 0 and no tracks are built.
                return null;
            }

            path.CloseFigure();
            return path;
        }

        public override void GenerateTracks(ref Graphics g, int overlap)
        {
            base.GenerateTracks(ref g, overlap);
        }

        /// <summary>
        /// Whole pitches that fit across the width inside both margins: with Width 600, margin 10,
        /// width 300 and overlap 50, 580 / 250 gives 2 tracks.
        /// </summary>
        public override int GetTracksRequired()
        {
            return (int)Math.Floor((double)((double)Width - (double)(2 * ScanMargin)) / (double)(DefaultTrackWidth - Overlap));
        }

        /// <summary>
        /// Only a bottom-right reference changes the frame, mirroring X; every other reference
        /// leaves the outline as built.
        /// </summary>
        public override System.Drawing.Drawing2D.Matrix GetMatrix()
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();

            if (this.Reference == PlateReference.BottomRight)
            {
                //again, AnnularPlates only have Bottom Left and Bottom Right reference for now.
                matrix.Scale(-1, 1);
            }

            return matrix;
        }

        public override bool IsReferenceSupported(PlateReference reference)
        {
            switch (reference)
            {
                case PlateReference.BottomLeft:
                case PlateReference.BottomRight:
                    return true;
                default:
                    return false;
            }
        }
    }

    [Serializable]
    public class RectangularPlate : Plate
    {
        public int PlateNum;
        public int Row;
        public SizeF size;
        /// <summary>
        /// Set by an importer on the placeholder plate of a row the file lacks.
        /// </summary>
        [NonSerialized]
        public bool IsMissing;

        public RectangularPlate()
        {
        }

        public RectangularPlate(int PlateNum, int Row, int Width, int Height,
            PlateOrientation Orientation, PlateReference Reference)
            : base()
        {
            this.PlateNum = PlateNum;
            this.Row = Row;
            this.size = new SizeF(Width, Height);
            this.Orientation = Orientation;
            this.Reference = Reference;
        }

        public override string Name
        {
            get
            {
                return String.Format("R{0}-P{1}", Row, PlateNum);
            }
            set
            {; }
        }

        /// <summary>
        /// Unlike the base version there is no null check, which holds because the rectangular
        /// normal path is never null.
        /// </summary>
        public override System.Drawing.Drawing2D.GraphicsPath GetPath()
        {
            System.Drawing.Drawing2D.GraphicsPath path = GetNormalPath();
            path.Transform(GetMatrix());
            return path;
        }


        public override PointF GetMaxTransversePos()
        {
            return new PointF(size.Width, size.Height);
        }

        public override System.Drawing.Drawing2D.GraphicsPath GetNormalPath()
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            SizeF rectSize = new SizeF(10, 10);
            Point rectLocation = new Point(0, 0);

            // The outline always lies with its longer side along X, so tracks run along the
            // plate's length whatever its orientation; GetMatrix turns it afterwards.
            rectSize.Width = Math.Max(this.size.Width, this.size.Height);
            rectSize.Height = Math.Min(this.size.Width, this.size.Height);

            path.AddRectangle(new RectangleF(
                rectLocation,
                rectSize
            ));
            return path;
        }

        /// <summary>
        /// Every track but the last follows the base spacing; the last sits flush against the far
        /// margin. For a 1000 by 2500 plate with margin 10, width 300 and overlap 50 the tracks are
        /// at 10, 260, 510 and 1000 - 10 - 300 = 690.
        /// </summary>
        public override float GetTrackY(int trackNumber)
        {
            float returnValue = 0.0f;
            if (trackNumber + 1 < GetTracksRequired())
            {
                returnValue = ScanMargin + trackNumber * (DefaultTrackWidth - Overlap) + (300 - DefaultTrackWidth) / 2;
            }
            else
            {
                returnValue = Math.Min(size.Width, size.Height) - ScanMargin - 300 + (300 - DefaultTrackWidth) / 2;
            }

            return returnValue;
        }

        /// <summary>
        /// Ceiling of the usable short side, less one overlap, over the pitch. The same 1000 by
        /// 2500 plate gives (1000 - 20 - 50) / 250 = 3.72, so 4 tracks, the last one pushed flush
        /// by GetTrackY.
        /// </summary>
        public override int GetTracksRequired()
        {
            double tempCalc = (Math.Min(size.Height, size.Width) - ((2 * ScanMargin) + (300 - DefaultTrackWidth)) - Overlap);
            double doubleTrackCalc = tempCalc / ((double)DefaultTrackWidth - (double)Overlap);
            double tempCalcDecimalPositionCheck = (double)(Math.Min(size.Height, size.Width) - ((2 * ScanMargin) + (300 - DefaultTrackWidth))) / (double)(DefaultTrackWidth - Overlap);
            return (int)Math.Ceiling(doubleTrackCalc); 
        }

        public override bool UseTankDatum()
        {
            return true;
        }

        /// <summary>
        /// Horizontal plates are mirrored to match the reference corner, with bottom left as
        /// identity. Other orientations are rotated 90 degrees first in the call order, but since
        /// Matrix calls prepend, points are mirrored first and then rotated. A Centre reference
        /// gets no mirroring.
        /// </summary>
        public override System.Drawing.Drawing2D.Matrix GetMatrix()
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();

            if (this.Orientation == PlateOrientation.Horizontal)
            {
                switch (this.Reference)
                {
                    case PlateReference.BottomRight:
                        matrix.Scale(-1, 1);
                        break;
                    case PlateReference.TopLeft:
                        matrix.Scale(1, -1);
                        break;
                    case PlateReference.TopRight:
                        matrix.Scale(-1, -1);
                        break;
                }
            }
            else
            {
                matrix.Rotate(90);
                switch (this.Reference)
                {
                    case PlateReference.BottomLeft:
                        matrix.Scale(1, -1);
                        break;
                    case PlateReference.TopLeft:
                        matrix.Scale(-1, -1);
                        break;
                    case PlateReference.TopRight:
                        matrix.Scale(-1, 1);
                        break;
                }
            }
            return matrix;
        }
    }

    [Serializable]
    public class CalibrationPlate : RectangularPlate
    {
        [XmlArray("PitDetails")]
        public PitDetail[] CalibrationPits;
        [XmlElement("Coating")]
        public double Coating;
        [XmlElement("Material")]
        public String Material;
        [XmlElement("SerialNumber")]
        public string SerialNumber;
        /// <summary>
        /// These double fields share their names with the int Coating and Thickness of Plate and
        /// hide them. Code that holds the object as Plate reads the base fields, not these.
        /// </summary>
        [XmlElement("Thickness")]
        public double Thickness;
        
        public CalibrationPlate()
        {
        }


    }
}
