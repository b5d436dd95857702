/*
 * Reads single A-scan traces from a header file and its companion "_DATA" file, the pair that
 * RMSImportService writes when it imports processed A-scan data. GetAscanBuffer opens both files
 * whenever the path changes, maps a grid position to a byte offset in the data file, reads one
 * trace into a reused buffer and rescales it. The streams, header, buffer and last position and
 * offset are kept between calls, so asking again for the same position and offset returns the
 * buffer without reading. Close releases both streams and clears the path, so the next request
 * opens the files again.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using Milabex.DSP;
using Milabex.DSP.UT;
using Milabex.IO.AScan;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace ZENRITIX.RMS.Services.Importers
{
    public class RMSAScanReader : IAScanDataReader
    {
        private string activeAScanPath;
        /// <summary>
        /// (-1,-1) means no position is cached, so the first request after a file is opened always
        /// reads.
        /// </summary>
        private Point activeDataPosition = new Point(-1, -1);
        private int activeDataWidth;
        private int activeOffset;
        private FileStream activeAScanDataStream;
        private FileStream activeAScanHeaderStream;
        /// <summary>
        /// Holds one trace of DataDimensionSizes[1] bytes. It is reused for every read and rescaled
        /// in place, so its contents change on the next read.
        /// </summary>
        private byte[] dataBuffer;
        private AScanDataHeader header;

        public AScanDataHeader AScanDataHeader {
            get { return header; }
            set { header = value; }
        }

        public IEnumerable<int> SupportedDevices
        {
            get
            {
                yield return 200;
                yield return 201;
            }
        }

        public void Close()
        {
            activeAScanPath = "";

            if (activeAScanDataStream != null)
            { activeAScanDataStream.Close(); activeAScanDataStream = null; }
            if (activeAScanHeaderStream != null)
            { activeAScanHeaderStream.Close(); activeAScanHeaderStream = null; }
        }

        public bool SupportsDevice(int deviceType)
        {
            return SupportedDevices.Contains(deviceType);
        }

        public SignalBuffer1D<byte> GetAscanBuffer(string ascanPath, Point dataPosition, int dataWidth, int offset)
        {
            if (activeAScanPath != ascanPath)
            {
                OpenAScanFile(ascanPath);

                activeAScanPath = ascanPath;
                activeDataPosition = new Point(-1, -1);
            }


            if ((dataBuffer == null) || (activeDataPosition != dataPosition) || (activeOffset != offset))
            {
                activeDataPosition = dataPosition;
                activeDataWidth = dataWidth;
                activeOffset = offset;

                var index = GetDataIndex(dataPosition);

                // Reads only when the whole trace fits before the end of the data file; a negative
                // index, or a trace that runs past the end, gives a zero-filled buffer instead.
                if (index >= 0 && (index + offset <= activeAScanDataStream.Length - dataBuffer.Length))
                {
                    activeAScanDataStream.Seek(index + offset, SeekOrigin.Begin);
                    activeAScanDataStream.Read(dataBuffer, 0, header.DataDimensionSizes[1]);

                    for (int i = 0; i < dataBuffer.Length; i++)
                    {
                        // Maps raw values 0–128 onto 0–255. For example, a raw 64 gives 127.5,
                        // which Math.Round rounds to the even value 128.
                        var val = (dataBuffer[i] / 128.0) * 255.0;
                        dataBuffer[i] = (byte)Math.Round(val);
                    }
                }
                else
                {
                    Array.Clear(dataBuffer, 0, header.DataDimensionSizes[1]);
                }
            }

            return new SignalBuffer1D<byte>(dataBuffer);
        }

        private long GetDataIndex(Point point)
        {
            int width = header.DataDimensionSizes[0];
            int height = header.DataDimensionSizes[1];
            long offset = 0;

            // Rows are stored serpentine: even rows run left to right and odd rows run right to
            // left. With width 4 and 100 samples per trace, (1,0) gives 100 and (1,1) gives 1*400
            // + (4-2)*100 = 600.
            if (((int)point.Y % 2) == 0)
            {
                offset = (long)((point.Y * (width * height)) + (point.X * height));
            }
            else
            {
                offset = (long)((point.Y * (width * height)) + (((width - (point.X + 1)) * height)));
            }

            return offset;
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

            // The buffer is replaced only when the trace length changes, so a later file with the
            // same length reuses it.
            if ((dataBuffer == null) || (dataBuffer.Length != header.DataDimensionSizes[1]))
            {
                dataBuffer = new byte[header.DataDimensionSizes[1]];
            }
        }

        private void FixGates(AScanDataHeader header)
        {
            foreach(var gate in header.Gates)
            {
            }
        }
    }
}
