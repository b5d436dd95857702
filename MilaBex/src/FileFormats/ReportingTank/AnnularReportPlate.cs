using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using MilaBex.FileFormats.FMTank;
using MilaBex.SignalProcessing;
using Point = Microsoft.Xna.Framework.Point;

namespace MilaBex.FileFormats.ReportingTank
{
    /// <summary>
    /// Report copy of an annular (edge) plate: its dimensions, the tank radius it lies on, and
    /// one ReportTrack per track with the filtered lines placed along the track, written in the
    /// same text layout as a rectangular plate.
    /// </summary>
    public class AnnularReportPlate : ReportPlate
    {
        public int PlateNum;
        public int BaseLength;
        public int AnnularLength;
        public int Length;
        public int Width;
        public double Radius;
        public bool Metric = true;
        public DateTime ScanDate;
        public List<ReportTrack> Tracks = new List<ReportTrack>();

        public AnnularReportPlate()
        {
        }

        public AnnularReportPlate(AnnularPlate plate, FilterSandbox.FilteredSet dataSet, double radius, int overlap)
        {
            PlateNum = plate.PlateNum;
            BaseLength = plate.BaseLength;
            AnnularLength = plate.AnnularLength;
            Length = plate.Length;
            Width = plate.Width;
            Radius = radius;
            Overlap = overlap;
            ScanDate = DateTime.MaxValue;

            var trackNum = 1;
            foreach (var t in plate.Tracks)
            {
                var scanTrack = new ReportTrack(trackNum++)
                {
                    TrackWidth = t.Width,
                    Overlap = overlap,
                    FromDatum = t.Position.X < t.End.X,
                    Start = new Vector2(Math.Min(t.Position.X, t.End.X), t.Position.Y),
                    End = new Vector2(Math.Max(t.Position.X, t.End.X), t.End.Y),
                    Date = DateTime.MaxValue
                };
                var channelsToRemove = t.ChannelsToRemove();
                foreach (var d in t.Segments)
                {
                    if (d.ScannedAt < scanTrack.Date)
                        scanTrack.Date = d.ScannedAt;
                    var data = d.filterSandbox.GetData(dataSet);
                    for (var i = 0; i < data.GetLength(0); i++)
                    {
                        var arr = new byte[data.GetLength(1)];
                        for (var j = 0; j < arr.Length; j++)
                            if (j % 64 >= channelsToRemove && j % 64 < 64 - channelsToRemove)
                                arr[j] = data[i, j];
                        var position = (int)((d.Reverse ? d.StartX - i * 2 * d.EncoderRatio : d.StartX + i * 2 * d.EncoderRatio)
                                             + Math.Min(t.Position.X, t.End.X));
                        scanTrack.DataLines.RemoveAll(l => l.Position == position);
                        scanTrack.DataLines.Add(new ReportTrackLine(position, arr));
                    }
                }
                scanTrack.DataLines.Sort();
                if (plate.Calibration != null && plate.Calibration.PeaksList.Count > 2)
                    for (var k = 0; k < 4; k++)
                        scanTrack.Calibration.Add(new Point(20 * (k + 1), plate.Calibration.PeaksList[2][k]));
                if (scanTrack.Date < ScanDate)
                    ScanDate = scanTrack.Date;
                Tracks.Add(scanTrack);
            }
        }

        public override void ToString(StreamWriter sw)
        {
            sw.Write("Annular:");
            sw.WriteLine(PlateNum);
            sw.Write("Base Length:");
            sw.WriteLine(BaseLength);
            sw.Write("Annular Length:");
            sw.WriteLine(AnnularLength);
            sw.Write("Length:");
            sw.WriteLine(Length);
            sw.Write("Width:");
            sw.WriteLine(Width);
            sw.Write("Radius:");
            sw.WriteLine(Radius);
            sw.Write("Is Metric:");
            sw.WriteLine(Metric);
            sw.Write("Scandate:");
            sw.WriteLine(ScanDate.ToString("dd/MM/yyyy HH:mm:ss"));
            sw.Write("Tracks:");
            sw.WriteLine(Tracks.Count);
            sw.WriteLine("************ TrackData ************");
            foreach (var track in Tracks)
                track.ToString(sw);
        }
    }
}
