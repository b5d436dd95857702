/*
 * Builds a report-ready copy of one scanned rectangular plate and writes it out as text.
 * FromRectangularPlate first reads the plate's size, start reference and the directions of its
 * first two tracks. It then walks every track. Each axis-aligned track becomes a ReportTrack whose
 * lines are rebuilt from each segment's filtered data, with channels mirrored or copied per
 * 64-channel block. Each line is placed at an absolute position along the scan axis, duplicates
 * are dropped, and the lines are sorted and, for alternating patterns, reversed.
 * ToString(StreamWriter) must run after the data is filled, since it writes the header fields and
 * then passes the writer to each track in list order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using Point = Microsoft.Xna.Framework.Point;

namespace MilaBex.FileFormats.ReportingTank
{
    public class RectangularReportPlate : ReportPlate
    {
        /// <summary>
        /// The Row and PlateNum are basically print values for the plate.
        /// </summary>
        public int Row;
        public int PlateNum;

        /// <summary>
        /// This is the length and width of the plate.
        /// For rectangular plates Length is normally along the same
        /// axis as the encoder.
        /// if a plate is only horizontal Length = x and width = y
        /// if a plate is only vertical Length = y and width = x
        /// if a plate is both horiz & vertical, length is x, with is y
        /// 
        /// This set up also design to allow for non-rectangular plates
        /// where Length would now become the longest axis of the plate
        /// (only affects X&Y orientation with transverse plates)
        /// </summary>
        public int Length;
        public int Width;

        /// <summary>
        /// Written to the report as it stands; FromRectangularPlate never assigns it, so it keeps
        /// whatever the caller set, or 0.
        /// </summary>
        public int LengthOffset;
        /// <summary>
        /// Filled from the source plate's ScanMargin when a plate is loaded.
        /// </summary>
        public int WidthOffset;
        /// <summary>
        /// Measurement units of the report. False = Imperial (Yds, etc), True = Metric (cm).
        /// </summary>
        public bool Metric;

        /// <summary>
        /// This should be the date and time of the first line
        /// scanned
        /// </summary>
        public DateTime ScanDate;

        /// <summary>
        /// This is whether the plate is horizontal (encoder moves along the X axis) or
        /// vertical (Y axis)
        /// </summary>
        public bool IsHorizontal;

        /// <summary>
        /// This represents whether or not the plate is a traditional S-zigzag or serpentine (zipper) plate
        /// </summary>
        public int ScanPattern;

        /// <summary>
        /// This represents the starting corner of the plate
        /// 1 is top left (north west)
        /// 2 is top right (north east)
        /// 3 is bottom right (south east)
        /// 4 is bottom left (south west)
        /// 
        /// this is left at 1 for current tanks
        /// </summary>
        public int StartCorner;

        /// <summary>
        /// Both counts are taken from Tracks once all tracks are built, so diagonal tracks that
        /// were skipped are never counted.
        /// </summary>
        public int TracksCount;
        public int TransverseCount;
        /// <summary>
        /// Holds only axis-aligned tracks, in the order they appear in the source plate; each
        /// track's Number is its place in this list, starting at 1.
        /// </summary>
        public List<ReportTrack> Tracks;

        


        /// <summary>
        /// This constructor is used on allocation
        /// </summary>
        public RectangularReportPlate()
        {
            
        }

        /// <summary>
        /// This constructor is used when loading a plate from a .fmd file
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="dataSet"></param>
        /// <param name="overlap"></param>
        public RectangularReportPlate(RectangularPlate plate, FilterSandbox.FilteredSet dataSet, int overlap)
        {
            // All fields are filled here. The parameterless constructor leaves Tracks null, so
            // ToString throws on such an instance until a plate is loaded.
            FromRectangularPlate(plate, dataSet, overlap);
        }

        /// <summary>
        /// Using a file format provided tank as a basis,
        /// create a path from every single sampling point which forms a tank.
        /// 
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="dataSet"></param>
        /// <param name="overlap"></param>
        public void FromRectangularPlate(RectangularPlate plate, FilterSandbox.FilteredSet dataSet, int overlap)
        {
            var s = new Stopwatch();
            s.Start();
            Row = plate.Row;
            PlateNum = plate.PlateNum;
            // The size is truncated to whole units, and Width always maps to Length and Height to
            // Width, whatever the orientation.
            Length = (int)plate.size.Width;
            Width = (int)plate.size.Height;
            // Overlap is declared on ReportPlate and is copied into every track below, while the
            // transverse fencepost uses the source plate's own Overlap instead.
            Overlap = overlap;


            IsHorizontal = plate.Orientation == Plate.PlateOrientation.Horizontal;


            //distingush between scan pattern
            //by looking at the tracks for this Rectangular Plate
            //see if the scanning pattern is in a flat S (!3)Scan pattern or a serpenetine pattern (!3)

            switch (plate.Reference)
            {
                // TopLeft and any unlisted reference both land here, so StartCorner is always one
                // of 1 to 4.
                default:
                    StartCorner = 1;
                    break;
                case Plate.PlateReference.TopRight:
                    StartCorner = 2;
                    break;
                case Plate.PlateReference.BottomRight:
                    StartCorner = 3;
                    break;
                case Plate.PlateReference.BottomLeft:
                    StartCorner = 4;
                    break;
            }


            //distignuish between the two patterns
            if (plate.Tracks.Count >= 2)
            {
                //if the scan pattern is in a flat S 
                //scan pattern or a serpenetine pattern

                var t1Direction = plate.Tracks[0].GetDirection();
                // Only the first two tracks decide the pattern. After normalising, directions
                // equal to within float.Epsilon (in effect identical) mean every pass runs the
                // same way, giving 2. Any difference, such as opposite passes, gives 1.
                var t2Direction = plate.Tracks[1].GetDirection();

                t1Direction.Normalize();
                t2Direction.Normalize();

                //check the angles first which
                if (System.Math.Abs(t1Direction.X - t2Direction.X) <= float.Epsilon &&
                    System.Math.Abs(t1Direction.Y - t2Direction.Y) <= float.Epsilon)
                {
                    ScanPattern = 2; //flat S pattern
                }
                else
                {
                    ScanPattern = 1; //Serpenentine pattern
                }
            }
            else
            {
                // With zero or one track there is nothing to compare, so the same-direction
                // pattern 2 is assumed.
                ScanPattern = 2;
            }

            WidthOffset = plate.ScanMargin;

            // Always metric here, so the report writes this flag as True.
            Metric = true;

            int trCount = 0, tvCount = 0;
            // Shared by encoder and transverse tracks and advanced only for tracks that are kept,
            // so numbers run 1, 2, 3 without gaps.
            int trackNum = 1;
            Tracks = new List<ReportTrack>();


            //timing variables
            var plateScanDate = DateTime.MaxValue;
            


            foreach (var t in plate.Tracks)
            {

                //assume transverse unless otherwise
                bool isTransverse = false;

                // Both dates start at MaxValue and take the earliest segment time. A track with no
                // segments keeps MaxValue, and so does ScanDate if the plate has no segment at
                // all.
                var dateOfTrackScan = DateTime.MaxValue;

                //ensure that the scan is in a straigh
                //axis aligned track
                var trackDirection = t.GetDirection();
                trackDirection.Normalize();

                bool axisAligned = false;
                // A normalised direction with no Y part runs along X and is an encoder track. One
                // with no X part runs along Y and is transverse. Anything else is diagonal and is
                // skipped without using up a track number.
                if (System.Math.Abs(trackDirection.Y) <= float.Epsilon)
                {
                    //Encoder track
                    trCount++;
                    axisAligned = true;
                }
                else if (System.Math.Abs(trackDirection.X) <= float.Epsilon)
                {
                    //Transverse Scan
                    isTransverse = true;
                    tvCount++;
                    axisAligned = true;
                }

                if (!axisAligned)
                    continue;


                //track number,
                var scanTrack = new ReportTrack(trackNum);
                scanTrack.Transverse = isTransverse;


                //Track Parameters
                scanTrack.TrackWidth = t.Width;
                scanTrack.Overlap = Overlap;

                if (!scanTrack.Transverse)
                {
                    // Provisional: for encoder tracks this is overwritten after sorting to match
                    // the scan pattern.
                    scanTrack.FromDatum = t.Position.X < t.End.X;
                }
                else
                {
                    scanTrack.FromDatum = t.Position.Y < t.End.Y;
                }
                

                // ortho is the direction turned by 90 degrees. Start is pushed 150 units to one
                // side and End 150 units to the other, and then Start.X takes the smaller X of the
                // two. Example: a track from (5000,1000) to (0,1000) has direction (-1,0) and
                // ortho (0,-1), so orthoLeft is (5000,850) and orthoRight is (0,1150), and Start
                // becomes (0,850) with End (0,1150).
                var ortho = new Vector2(-trackDirection.Y, trackDirection.X);
                var orthoLeft = new Vector2(t.Position.X, t.Position.Y) + (150*ortho);
                var orthoRight = new Vector2(t.End.X, t.End.Y) - (150 *ortho);

                scanTrack.Start = orthoLeft;
                scanTrack.Start.X = System.Math.Min(orthoLeft.X, orthoRight.X);
                scanTrack.End = orthoRight;



                // Channels in each 64-channel block whose offset is below this value, or at or
                // above 64 minus it, stay zero, because the new array starts zeroed.
                int channelsToRemove = t.ChannelsToRemove();

               
                //for each data set
                foreach (var d in t.Segments)
                {
                    if (plateScanDate > d.ScannedAt)
                    {
                        plateScanDate = d.ScannedAt;
                    }

                    if (dateOfTrackScan > d.ScannedAt)
                    {
                        dateOfTrackScan = d.ScannedAt;
                    }


                    //get data from set, which is now filtered.
                    var data = d.filterSandbox.GetData(dataSet);
                    //for each line of data
                    for (int i = 0; i < data.GetLength(0); i++)
                    {
                        var arr = new byte[data.GetLength(1)];

                        if (!d.Reverse)
                        {
                            //in the original scan pattern
                            for (int j = 0; j < arr.Length; j++)
                            {
                                // Forward segments mirror each 64-byte block: j reads the block
                                // start plus 63 minus its offset, so j=0 reads column 63 and j=65
                                // reads column 126.
                                if (j % 64 >= channelsToRemove && j % 64 < (64 - channelsToRemove))
                                {
                                    //moving in reverse to generate the scan
                                    //from right to left
                                    //which is the traditional without datum.
                                    arr[j] = data[i, (j / 64) * 64 + 63 - (j % 64)];
                                }
                            }
                        }
                        else
                        {
                            //in an original serpentible scan pattern
                            for (int j = 0; j < arr.Length; j++)
                            {
                                // Reversed segments keep the stored channel order, with the same
                                // edge channels blanked.
                                if ((j%64) >= channelsToRemove && (j%64) < (64 - channelsToRemove))
                                {
                                    //moving in reverse
                                    arr[j] = data[i, j];
                                }
                            }
                        }

                        int position;
                        if (!d.Reverse)
                        {
                            // Each data row moves 2 times EncoderRatio from StartX, forward or
                            // backward, and the result is truncated to int. Example: StartX 100,
                            // EncoderRatio 1.5 and row 10 give 130 forward or 70 reversed.
                            position = (int) (d.StartX + i*2*d.EncoderRatio);
                        }
                        else
                        {
                            position = (int) (d.StartX - i*2*d.EncoderRatio);
                        }


                            
                        // The segment position is relative, so the track's lower coordinate on its
                        // scan axis is added. With a minimum X of 2000, the forward example above
                        // lands at 2130.
                        if (scanTrack.Transverse)
                        {
                            position = (int) (position + System.Math.Min(t.Position.Y, t.End.Y));
                        }
                        else
                        {
                            position = (int) (position + System.Math.Min(t.Position.X, t.End.X));
                        }
                            



                        var line = new ReportTrackLine(position, arr);

                        // Keeps positions unique within a track: a later row or segment that maps
                        // to the same position replaces the earlier line.
                        scanTrack.DataLines.RemoveAll(l => l.Position == position);


                        scanTrack.DataLines.Add(line);

                            
                    }
                }

                scanTrack.Date = dateOfTrackScan;
                // Sorts ascending by Position through ReportTrackLine.CompareTo.
                scanTrack.DataLines.Sort();

                if (!scanTrack.Transverse)
                {
                    // In the alternating pattern, even-numbered encoder tracks are put in
                    // descending position order and marked as not from datum. Odd ones, and all
                    // tracks of pattern 2, stay ascending and from datum. trackNum counts
                    // transverse tracks too, so a transverse track shifts the parity of the tracks
                    // after it.
                    if (ScanPattern == 1)
                    {
                        //on the first track
                        if (trackNum%2 == 0)
                        {
                            scanTrack.FromDatum = false;
                            scanTrack.DataLines.Reverse();
                        }
                        else
                        {
                            scanTrack.FromDatum = true;
                        }
                    }
                    else
                    {
                        scanTrack.FromDatum = true;
                    }
                }
                   

                //fencepost
                if (!scanTrack.Transverse)
                {
                    //use data position instead of track location
                    if (scanTrack.DataLines.Count > 0)
                    {
                        // Start.X becomes the first line's position, which after the reversal
                        // above is the highest position on an even track.
                        scanTrack.Start.X = scanTrack.DataLines[0].Position;
                    }
                }
                else
                {
                    if (scanTrack.DataLines.Count > 0 && trackNum >= 1)
                    {
                        // Transverse extents come from the first and last sorted lines, shifted
                        // back by the source plate's Overlap.
                        scanTrack.Start.Y = scanTrack.DataLines[0].Position - plate.Overlap;
                        scanTrack.End.Y = scanTrack.DataLines.Last().Position - plate.Overlap;
                    }
                }
                    










                //this is not a list that can be directly serialsed
                //because it uses an enumeration as a key.
                scanTrack.Calibration.Add(new Point( 20, plate.Calibration.PeaksList[2][0]));
                scanTrack.Calibration.Add(new Point( 40, plate.Calibration.PeaksList[2][1]));
                scanTrack.Calibration.Add(new Point( 60, plate.Calibration.PeaksList[2][2]));
                scanTrack.Calibration.Add(new Point( 80, plate.Calibration.PeaksList[2][3]));


                // Every kept track gets the same four calibration points: X 20, 40, 60 and 80
                // paired with the first four values of PeaksList[2]. PeaksList must hold a third
                // list with at least four values, or the whole load ends in an exception.
                Tracks.Add(scanTrack);

                trackNum++;
            }

            ScanDate = plateScanDate;
            TracksCount = Tracks.Count(t => !t.Transverse);
            TransverseCount = Tracks.Count(t => t.Transverse);



            s.Stop();
        }

        /// <summary>
        /// Writes one "Label:value" line per header field, then a separator, then each track's
        /// block in list order.
        /// </summary>
        public override void ToString(StreamWriter sw)
        {
            sw.Write("Row:");
            sw.WriteLine(Row);

            sw.Write("Number:");
            sw.WriteLine(PlateNum);

            sw.Write("Length:");
            sw.WriteLine(Length);

            sw.Write("Width:");
            sw.WriteLine(Width);

            sw.Write("Length Offset:");
            sw.WriteLine(LengthOffset);

            sw.Write("Width Offset:");
            sw.WriteLine(WidthOffset);

            sw.Write("Is Metric:");
            sw.WriteLine(Metric);

            sw.Write("Scandate:");
            // The '/' in this format is the current culture's date separator, so the text can
            // differ between machines.
            sw.WriteLine(ScanDate.ToString("dd/MM/yyyy HH:mm:ss"));

            sw.Write("Is Horizontal:");
            sw.WriteLine(IsHorizontal);

            sw.Write("Scan Pattern:");
            sw.WriteLine(ScanPattern);

            sw.Write("Start Corner:");
            sw.WriteLine(StartCorner);


            sw.Write("Tracks:");
            sw.WriteLine(TracksCount);

            sw.Write("Transverse Tracks:");
            sw.WriteLine(TransverseCount);

            sw.WriteLine("************ TrackData ************");

            for (int i = 0; i < Tracks.Count; i++)
            {
                Tracks[i].ToString(sw);
            }
        }
    }
}
