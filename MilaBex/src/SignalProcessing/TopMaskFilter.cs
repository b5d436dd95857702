/*
 * Builds a mask grid from a named grid. It looks for positive regions in two 64-column bands,
 * columns 128–191 and 192–255, by handing them to StoredDataIndexer.FloodFill. Top regions whose
 * points also appear 64 columns further right in a bottom region are matched. Each region is then
 * written into a zeroed mask as SetValue. The mask is stored under Name, and the source key is
 * dropped when Consuming is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    class TopMaskFilter : IFilter
    {
        private bool Consuming;
        private string Index; //data set to use
        private string Name;
        private double SetValue = 1.0;

        public TopMaskFilter(string Index, string Name, bool Consuming)
        {

            this.Index = Index;
            this.Consuming = Consuming;
            this.Name = Name;

        }

        #region IFilter Members

        public void ApplyFilter(ref System.Collections.Generic.Dictionary<string, double[,]> previousData, int batches)
        {
            // FloodFill receives this clone by ref, so the stored input array itself is never
            // passed to it.
            double[,] data = (double[,])previousData[Index].Clone();
            // The mask starts at all zeros, and only cells that are marked become SetValue.
            double[,] dataAdd = new double[data.GetLength(0), data.GetLength(1)];

            var topHalfPoints = new Dictionary<int,List<Point>>(30);
            var bottomHalfPoints = new Dictionary<int,List<Point>>(30);
            //so lets seperate top from bottom

            //first find our stating points to start our flood scan
            
            int batchLength = dataAdd.GetLength(1) / 4; //assuming 4 maskable batches exist
            // Each start cell gets the next lower identifier: -1, -2 and so on. Top and bottom
            // regions are counted separately.
            int topNegativeIdentifier = -1; int bottomNegativeIdentifier = -1;
            for (int x = 0; x < dataAdd.GetLength(0); x++) //downward scan
            {
                for (int i = 0; i < 64; i++)
                {
                    
                    // Tests the clone as it stands after the fills already made in this scan.
                    if (data[x, i + 128] > 0)
                    {
                        StoredDataIndexer.FloodFill(ref data, ref topHalfPoints, x, i + 128, topNegativeIdentifier, 128, 191);
                        topNegativeIdentifier--;
                    }
                    if (data[x, i + 192] > 0)
                    {
                        StoredDataIndexer.FloodFill(ref data, ref bottomHalfPoints, x, i + 192, bottomNegativeIdentifier, 192, 255);
                        bottomNegativeIdentifier--;
                    }
                }
            }

            //now we have found all the scan regions lets see if any of our top points match a bottom point
            List<int> KeysToRemove = new List<int>();
            foreach(KeyValuePair<int, List<Point>> TopPoints in topHalfPoints)
            {
                bool FoundMatch = false;
                var Identifier = TopPoints.Key;
                foreach(Point p in TopPoints.Value)
                {
                    foreach(List<Point> BottomPoints in bottomHalfPoints.Values)
                    {
                        // A match needs the same row with the column 64 higher; for example, top
                        // point (130, 5) matches bottom point (194, 5). Points are written as [Y,
                        // X], so X is a column and Y is a row.
                        if (BottomPoints.Contains(new Point(p.X + 64,p.Y)))
                        {
                            //if we have a match mark down that we dont want this data
                            FoundMatch = true;
                            // The same identifier may be added more than once; the later check
                            // only uses Contains.
                            KeysToRemove.Add(Identifier);

                            //then do a map on our bottom scan
                            //which we can remove when we go look for dead spots moving forward
                            foreach(Point fill in BottomPoints)
                            {
                                // Bottom points are written shifted back 64 columns, into the top
                                // band's columns.
                                dataAdd[fill.Y, fill.X - 64] = SetValue;
                            }
                        }
                    }
                    if (FoundMatch == true)
                    {
                        //if we found a match go replace our top mask now
                        //otherwise do nth since we will end up removing it during the 
                        //removal/scrubbing loop far far below.
                        foreach (Point fill in topHalfPoints[Identifier])
                        {
                            dataAdd[fill.Y, fill.X] = SetValue;
                        }
                    }
                }
            }
            //remove our false positives
            foreach (KeyValuePair<int, System.Collections.Generic.List<System.Drawing.Point>> invalidTop in topHalfPoints)
            {
                // Top regions with no match are written 64 columns to the left; for example,
                // columns 128–191 go to 64–127.
                if (KeysToRemove.Contains(invalidTop.Key) == false)
                {
                    foreach(Point fill in invalidTop.Value)
                    {
                        dataAdd[fill.Y, fill.X - 64] = SetValue;
                    }
                }
            }
            if (Consuming == true) { previousData.Remove(Index); }
            // Add throws if Name already exists, unless Name equals Index and Consuming removed it
            // just before.
            previousData.Add(Name, dataAdd);

        }

        public void GenerateStructure()
        {
        }

        #endregion


        #region IFilter Members


        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        #endregion
    }
}
