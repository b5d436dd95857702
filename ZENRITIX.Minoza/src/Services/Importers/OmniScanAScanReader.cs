/*
 * Reads single A-scan signals from a pair of files: a header file at the given path and a raw byte
 * data file at the same path plus "_DATA". GetAscanBuffer calls OpenAScanFile when the requested
 * path changes. It then turns a grid position into a byte index with GetDataIndex and fills one
 * buffer whose size comes from the header's DisplayWindow. The open streams, the parsed header,
 * and the last position and offset are kept between calls, so a repeated request for the same spot
 * reuses the buffer without reading the file.
 */
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ZENRITIX.Minoza.Services.Importers
{
    public class OmniScanAScanReader : IAScanDataReader
    {
        #region Fields
        private string activeAScanPath;
        /// <summary>
        /// Reset to (-1, -1) whenever a new file is opened, so the next request for a real position
        /// counts as a change and is read from disk.
        /// </summary>
        private Point activeDataPosition = new Point(-1, -1);
        private int activeDataWidth;
        private int activeOffset;
        private FileStream activeAScanDataStream;
        private FileStream activeAScanHeaderStream;
        private byte[] dataBuffer;
        private AScanDataHeader header;
        #endregion
        #region Properties
        public AScanDataHeader AScanDataHeader
        {
            get { return header; }
            set { header = value; }
        }

        public IEnumerable<int> SupportedDevices
        {
            // Only device type 400 is listed, so SupportsDevice returns true for that value alone.
            get { yield return 400; }
        }
        #endregion
        #region API
        public void Close()
        {
            activeAScanPath = "";
            if (activeAScanDataStream != null)
            {
                activeAScanDataStream.Close();
                activeAScanDataStream = null;
            }
            if (activeAScanHeaderStream != null)
            {
                activeAScanHeaderStream.Close();
                activeAScanHeaderStream = null;
            }
        }

        public bool SupportsDevice(int deviceType)
        {
            return SupportedDevices.Contains(deviceType);
        }

        public SignalBuffer1D<byte> GetAscanBuffer(string ascanPath, Point dataPosition, int dataWidth, int offset)
        {
            // if changes in either active path or active data position
            if (activeAScanPath != ascanPath)
            {
                OpenAScanFile(ascanPath);
                activeAScanPath = ascanPath;
                activeDataPosition = new Point(-1, -1);
            }
            if (dataBuffer == null || activeDataPosition != dataPosition || activeOffset != offset)
            {
                activeDataPosition = dataPosition;
                activeOffset = offset;
                activeDataWidth = dataWidth;
                long index = GetDataIndex(dataPosition);
                // The read happens only if the whole DisplayWindow-sized block starting at index +
                // offset lies inside the data file; otherwise the buffer is zeroed rather than
                // partly filled.
                if (index >= 0 && index + offset <= activeAScanDataStream.Length - dataBuffer.Length)
                {
                    activeAScanDataStream.Seek(index + offset, SeekOrigin.Begin);
                    activeAScanDataStream.Read(dataBuffer, 0, dataBuffer.Length);
                }
                else
                    Array.Clear(dataBuffer, 0, dataBuffer.Length);
            }
            return new SignalBuffer1D<byte>(dataBuffer);
        }

        private long GetDataIndex(Point point)
        {
            int width = header.DataDimensionSizes[0];
            int height = header.DataDimensionSizes[2];
            int ascanSize = header.DataDimensionSizes[1];
            int x = (int)point.X, y = (int)point.Y;
            // Each row holds DataDimensionSizes[2] A-scans of DataDimensionSizes[1] bytes. With
            // sizes [100, 512, 50] and point (3, 2), the index is 2*50*512 + 3*512 = 52736.
            return (long)y * height * ascanSize + (long)x * ascanSize;
        }

        public void OpenAScanFile(string sourcePath)
        {
            if (activeAScanDataStream != null)
            {
                activeAScanDataStream.Close();
                activeAScanDataStream.Dispose();

                activeAScanHeaderStream.Close();
                activeAScanHeaderStream.Dispose();
            }
            activeAScanHeaderStream = File.OpenRead(sourcePath);
            activeAScanDataStream = File.OpenRead(sourcePath + "_DATA");
            header = AScanDataHeader.Read(activeAScanHeaderStream);
            // The buffer is reallocated only when the new header's DisplayWindow differs from its
            // length, so files of the same size reuse the array.
            if (dataBuffer == null || dataBuffer.Length != header.DisplayWindow)
                dataBuffer = new byte[header.DisplayWindow];
        }
        #endregion
    }
}
