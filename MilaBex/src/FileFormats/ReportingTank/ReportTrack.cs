/*
 * Holds one track's geometry, width, overlap, calibration points and ordered data lines, and
 * writes them as the text block that the plate's report repeats for each track. Fields are public
 * and filled by the plate loader; the defaults below apply until it overwrites them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Point = Microsoft.Xna.Framework.Point;

namespace MilaBex.FileFormats.ReportingTank
{
    public class ReportTrack
    {
        public Vector2 Start;
        public Vector2 End;
        public int Number;
        public List<ReportTrackLine> DataLines = new List<ReportTrackLine>();
        /// <summary>
        /// Set to construction time; the plate loader replaces it with the earliest segment time.
        /// </summary>
        public DateTime Date = DateTime.Now;
        public bool Transverse = false;
        public int Overlap;
        public bool FromDatum = true;
        public List<Point> Calibration = new List<Point>();


        public int TrackWidth = 300;

        public ReportTrack(int trackNum)
        {
            Number = trackNum;
        }

        public ReportTrack()
        {
        }

        /// <summary>
        /// Writes coordinates, each calibration point as "X : Y", timing and flags, then one row
        /// per data line and a sample count. Rows appear in DataLines order, so sorting and any
        /// reversal must happen before this is called.
        /// </summary>
        internal void ToString(StreamWriter sw)
        {
            sw.Write("Current Track : ");
            sw.WriteLine(Number);
            sw.Write("X1 : ");
            sw.WriteLine(Start.X);
            sw.Write("Y1 : ");
            sw.WriteLine(Start.Y);
            sw.Write("X2 : ");
            sw.WriteLine(End.X);
            sw.Write("Y2 : ");
            sw.WriteLine(End.Y);
            sw.WriteLine("Calibration Used:");
            foreach (var point in Calibration)
            {
                sw.Write(point.X);
                sw.Write(" : ", point.X, point.Y);
                sw.WriteLine(point.Y);
            }
            sw.WriteLine("<20: 2");
            sw.Write("Time : ");
            sw.WriteLine(Date.TimeOfDay);
            sw.Write("Date : ");
            sw.WriteLine(Date.ToString("dd/MM/yyyy HH:mm:ss"));
            sw.Write("Transverse: ");
            sw.WriteLine(Transverse);
            sw.Write("FromDatum: ");
            sw.WriteLine(FromDatum);
          
            sw.Write("Readings: ");

            sw.Write("TrackWidth:{0} : ", TrackWidth);
            sw.Write("Overlap:{0}", Overlap);
            sw.WriteLine();

            for (int i = 0; i < DataLines.Count; i++)
            {
                DataLines[i].ToString(sw);
            }
            sw.Write("Total Samples :");
            sw.WriteLine(DataLines.Count);
            sw.WriteLine("************ TrackData ************");
        }
    }
}
