using System;
using System.IO;

namespace MilaBex.Devices.MFL
{
    /// <summary>
    /// The progress of a capture: the scan lines received so far, and whether the buffer
    /// overran.
    /// </summary>
    public class ScanlineReceivedArgs : EventArgs
    {
        public ScanlineReceivedArgs(int line, bool overrun)
        {
            Line = line;
            Overrun = overrun;
        }

        public int Line { get; private set; }
        public bool Overrun { get; private set; }
    }

    /// <summary>
    /// The stream a scanner captures into: it keeps up to bufferSize bytes (more sets Overrun),
    /// raises ScanLineReceived every ScanUpdate bytes, and when the scanner flushes at the end of
    /// a capture hands the whole data set to DataSetReceived and starts afresh. Reading gives the
    /// last data set.
    /// </summary>
    public class ScannerAdapter : Stream
    {
        public delegate void DataSetHandler(byte[] data);

        /// <summary>
        /// Bytes between two ScanLineReceived events.
        /// </summary>
        public static int ScanUpdate = ScannerBase.LineLength * 10;

        private readonly ScannerBase scanner;
        private readonly long bufferSize;
        private MemoryStream buffer = new MemoryStream();
        private MemoryStream lastDataSet = new MemoryStream();
        private long sinceUpdate;
        private bool overrun;

        public ScannerAdapter(ScannerBase scanner, long bufferSize)
        {
            this.scanner = scanner;
            this.bufferSize = bufferSize;
        }

        public event EventHandler ScanLineReceived;

        /// <summary>
        /// The last complete scan line received, or null before the first.
        /// </summary>
        public byte[] LastLine { get; private set; }
        public event DataSetHandler DataSetReceived;

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return buffer.Length; } }

        public override long Position
        {
            get { return buffer.Length; }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] data, int offset, int count)
        {
            var room = (int)Math.Max(0, Math.Min(count, bufferSize - buffer.Length));
            buffer.Write(data, offset, room);
            overrun |= room < count;
            sinceUpdate += count;
            var lineStart = (buffer.Length / ScannerBase.LineLength - 1) * ScannerBase.LineLength;
            if (lineStart >= 0)
            {
                var line = new byte[ScannerBase.LineLength];
                Array.Copy(buffer.GetBuffer(), lineStart, line, 0, line.Length);
                LastLine = line;
            }
            if (sinceUpdate >= ScanUpdate)
            {
                sinceUpdate = 0;
                ScanLineReceived?.Invoke(this, new ScanlineReceivedArgs((int)(buffer.Length / ScannerBase.LineLength), overrun));
            }
        }

        public override void Flush()
        {
            var data = buffer.ToArray();
            lastDataSet = new MemoryStream(data, false);
            buffer = new MemoryStream();
            sinceUpdate = 0;
            overrun = false;
            DataSetReceived?.Invoke(data);
        }

        public override int Read(byte[] data, int offset, int count)
        {
            return lastDataSet.Read(data, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                scanner.StopCapture(0);
            base.Dispose(disposing);
        }
    }
}
