using System;
using System.IO;
using System.Threading;

namespace MilaBex.Devices.MFL
{
    /// <summary>
    /// A scanner without hardware, for demonstration and training: a capture produces a run of
    /// RunLength scan lines over sound plate (channels near 128 with a little noise) crossing
    /// four flaws like those of a calibration plate, 80, 60, 40 and 20 % deep at one, two, three
    /// and four fifths of the run, at LinesPerSecond. With auto stop the run ends at
    /// the first line whose strongest channel departs from 128 by more than the threshold.
    /// </summary>
    public class SimulatedScanner : ScannerBase
    {
        public int RunLength = 1000;
        public int LinesPerSecond = 2000;

        private MFLConfig config;
        private Thread captureThread;
        private volatile bool stopRequested;
        private volatile bool autoStop;
        private volatile int autoStopThreshold;
        private int position;

        public SimulatedScanner()
        {
            SetState(State.Idle);
        }

        public override string GetSerial()
        {
            return "SIMULATED";
        }

        public override void SetConfig(MFLConfig config)
        {
            this.config = config;
            Config = config;
            SetState(config == null ? State.Idle : State.Ready);
        }

        public override void SendConfig(ref MFLConfig configuration)
        {
            SetConfig(configuration);
        }

        public override void Reset()
        {
            StopCapture(0);
            position = 0;
            SetState(config == null ? State.Idle : State.Ready);
        }

        public override void SetAutoStop(bool autoStop, int threshold)
        {
            this.autoStop = autoStop;
            autoStopThreshold = threshold;
        }

        public override void StartCapture(Stream target, bool autoStop, int autoStopThreshold = 0)
        {
            StopCapture(0);
            SetAutoStop(autoStop, autoStopThreshold);
            stopRequested = false;
            SetState(State.I_am_Scanning);
            captureThread = new Thread(() => Capture(target)) { IsBackground = true, Name = "SimulatedScanner" };
            captureThread.Start();
        }

        public override void StopCapture(int reason)
        {
            stopRequested = true;
            var thread = captureThread;
            // The capture's events may wait for the caller's window thread (Control.Invoke), so
            // its messages are handled while the capture ends.
            while (thread != null && thread != Thread.CurrentThread && !thread.Join(10))
                System.Windows.Forms.Application.DoEvents();
            captureThread = null;
        }

        public override void ManualMove(ManualMoveDir direction)
        {
            position += direction == ManualMoveDir.Forward ? 1 : direction == ManualMoveDir.Reverse ? -1 : 0;
        }

        public override void StartPositionStream()
        {
            OnFinalPosition(position);
        }

        /// <summary>
        /// Scan line number 'line' of a run: header (position along the run in mm, a line every
        /// 2 mm, little endian) and 256 channels.
        /// </summary>
        public byte[] MakeLine(int line)
        {
            var data = new byte[LineLength];
            BitConverter.GetBytes(line * 2).CopyTo(data, 0);
            var random = new Random(line);
            var flaw = Math.Max(0, Math.Min(3, (line * 5 + RunLength / 2) / RunLength - 1));
            var defectLine = RunLength * (flaw + 1) / 5;
            var depth = 80 - 20 * flaw;
            for (var channel = 0; channel < 256; channel++)
            {
                var value = 128 + random.Next(-3, 4);
                var sensor = channel % 64;
                // A smooth bump (about 6 lines along the run and 4 sensors across) whose height
                // grows with the depth, 100 at 80 % to 40 at 20 %: each flaw gives one peak after
                // filtering, the shallowest above the filter's ringing beside the deepest.
                value += (int)((depth + 20) * Math.Exp(-Math.Pow(line - defectLine, 2) / 72 - Math.Pow(sensor - 32, 2) / 32));
                data[HeaderLength + channel] = (byte)Math.Max(0, Math.Min(255, value));
            }
            return data;
        }

        private void Capture(Stream target)
        {
            var line = 0;
            var interval = Math.Max(1, LinesPerSecond / 100);
            while (!stopRequested && line < RunLength)
            {
                var data = MakeLine(line);
                target.Write(data, 0, data.Length);
                line++;
                if (autoStop && Peak(data) > autoStopThreshold)
                    break;
                if (line % interval == 0)
                    Thread.Sleep(10);
            }
            target.Flush();
            position += line;
            SetState(State.Ready);
            OnFinalPosition(line);
        }

        private static int Peak(byte[] data)
        {
            var peak = 0;
            for (var i = HeaderLength; i < data.Length; i++)
                peak = Math.Max(peak, Math.Abs(data[i] - 128));
            return peak;
        }
    }
}
