/*
 * Serves single A-scan traces for device 300 from a pair of files: a header at the given path and
 * raw bytes at that path plus "_DATA". Both streams and one reusable byte buffer stay open between
 * calls. GetAscanBuffer reopens the files only when the path changes and rereads only when the
 * position or offset changes. Close releases the streams and clears the path, so the next request
 * reopens the files.
 */
using System;
using System.Windows;
using System.IO;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.DSP;

namespace ZENRITIX.RScanScorpion.ServicesManager.Importers
{
    public class RScanScorpionAscanReader : IAScanDataReader
    {
        string activeAScanPath;
        int activeDataWidth;
        FileStream activeAScanDataStream;
        FileStream activeAScanHeaderStream;
        byte[] dataBuffer;
        Point activeDataPosition = new Point(-1, -1);
        int activeOffset;
        AScanDataHeader header;

        public System.Collections.Generic.IEnumerable<int> SupportedDevices
        {
            get
            {
                yield return 300;
            }
        }

        public AScanDataHeader AScanDataHeader
        {
            get { return header; }
            set { header = value; }
        }

        public bool SupportsDevice(int deviceId)
        {
            foreach (var id in SupportedDevices)
            {
                if (deviceId == id)
                    return true;
            }

            return false;
        }
        
        public SignalBuffer1D<byte> GetAscanBuffer(
            string ascanPath, Point dataPosition,
            int dataWidth, int offset
        )
        {
            // A new path reopens both files and resets the cached position to (-1, -1), so the
            // read below always runs for the new file.
            if (this.activeAScanPath != ascanPath)
            {
                this.OpenAScanFile(ascanPath);
                this.activeAScanPath = ascanPath;
                this.activeDataPosition = new Point(-1, -1);
            }

            if (dataBuffer == null || this.activeDataPosition != dataPosition || this.activeOffset != offset)
            {
                this.activeDataPosition = dataPosition;
                this.activeOffset = offset;
                this.activeDataWidth = dataWidth;

                long dataIndex = this.GetDataIndex(dataPosition);
                // A read happens only if a whole trace of DataDimensionSizes[1] bytes fits in the
                // data stream from this index; any other index leaves the buffer zeroed.
                if (this.activeAScanDataStream != null && dataIndex >= 0 && dataIndex <= this.activeAScanDataStream.Length - this.dataBuffer.Length)
                {
                    // The offset skips leading samples. With 512 bytes per trace and offset 12,
                    // 500 bytes are read from index+12 into the start of the buffer and the last
                    // 12 are zeroed.
                    this.activeAScanDataStream.Seek(dataIndex + offset, SeekOrigin.Begin);
                    this.activeAScanDataStream.Read(dataBuffer, 0, header.DataDimensionSizes[1] - offset);
                    Array.Clear(dataBuffer, header.DataDimensionSizes[1] - offset, offset);
                }
                else
                {
                    // Clear buffer if it exists
                    Array.Clear(dataBuffer, 0, header.DataDimensionSizes[1]);
                }
            }

            return new SignalBuffer1D<byte>(dataBuffer);
        }

        private long GetDataIndex(Point point)
        {
            // Traces are stored row by row, DataDimensionSizes[0] per row and
            // DataDimensionSizes[1] bytes each. Point (3, 2) with sizes 200 and 512 gives (2*200 +
            // 3) * 512 = 206336.
            return (long)((point.Y * header.DataDimensionSizes[0] + point.X) * header.DataDimensionSizes[1]);
        }
        
        public void OpenAScanFile(string sourcePath)
        {
            if (this.activeAScanDataStream != null)
            {
                this.activeAScanDataStream.Close();
                this.activeAScanDataStream.Dispose();
                this.activeAScanHeaderStream.Close();
                this.activeAScanHeaderStream.Dispose();
            }

            this.activeAScanHeaderStream = File.OpenRead(sourcePath);
            this.activeAScanDataStream = File.OpenRead(sourcePath + "_DATA");

            header = AScanDataHeader.Read(this.activeAScanHeaderStream);

            BinaryReader data = new BinaryReader(this.activeAScanDataStream);

            // If the loaded data buffer is invalid recreate it
            if (dataBuffer == null || dataBuffer.Length != header.DataDimensionSizes[1])
            {
                dataBuffer = new byte[header.DataDimensionSizes[1]];
            }
        }

        public void Close()
        {
            // Emptying the path makes the next GetAscanBuffer call with a non-empty path reopen
            // the files; the buffer itself is kept.
            this.activeAScanPath = "";

            if (this.activeAScanDataStream != null)
            {
                this.activeAScanDataStream.Close();
                this.activeAScanDataStream = null;
            }

            if (this.activeAScanHeaderStream != null)
            {
                this.activeAScanHeaderStream.Close();
                this.activeAScanHeaderStream = null;
            }
        }
    }
}
