using System.IO;

namespace MilaBex.Devices.MFL
{
    /// <summary>
    /// Plain stand-in for the USB scanner driver (the MFL scanner is a device that cannot be had
    /// here): it finds no scanner, so it stays Disconnected and captures nothing.
    /// </summary>
    public class ScannerWinUSB : ScannerBase
    {
        public ScannerWinUSB()
        {
            SetState(State.Disconnected);
        }

        public override string GetSerial()
        {
            return string.Empty;
        }

        public override void SetConfig(MFLConfig config)
        {
        }

        public override void SendConfig(ref MFLConfig config)
        {
        }

        public override void Reset()
        {
            SetState(State.Disconnected);
        }

        public override void StartCapture(Stream target, bool autoStop, int autoStopThreshold = 0)
        {
            SetState(State.Error);
        }

        public override void SetAutoStop(bool autoStop, int threshold)
        {
        }

        public override void StopCapture(int reason)
        {
        }

        public override void ManualMove(ManualMoveDir direction)
        {
        }

        public override void StartPositionStream()
        {
        }
    }
}
