using System;
using MilaBex.Devices.MFL;

namespace MilaBex.Controls
{
    /// <summary>
    /// Scrolling picture of the scan lines as they arrive from a ScannerAdapter: each new line
    /// (its 256 channels, every second one shown) becomes the top row. With BiLevel, values at or
    /// above Threshold (0..1 of full scale) show as full scale and the rest as 0.
    /// </summary>
    public class LiveDataDisplay : AutoStopDisplay
    {
        private ScannerAdapter adapter;

        public float Threshold { get; set; }
        public bool BiLevel { get; set; }

        public ColourSettingsList Colours
        {
            set
            {
                Colors = value;
                if (Height > 0)
                    OnResize(EventArgs.Empty);
            }
        }

        public void SetScannerAdapter(ScannerAdapter scannerAdapter)
        {
            adapter = scannerAdapter;
        }

        public void ScanLineReceived(object sender, EventArgs e)
        {
            var line = adapter?.LastLine;
            if (line == null)
                return;
            var row = new byte[128];
            for (var i = 0; i < row.Length; i++)
            {
                var value = line[ScannerBase.HeaderLength + 2 * i];
                row[i] = BiLevel ? (value >= Threshold * 255 ? (byte)255 : (byte)0) : value;
            }
            if (InvokeRequired)
                BeginInvoke(new Action(() => AddScanline(row)));
            else
                AddScanline(row);
        }
    }
}
