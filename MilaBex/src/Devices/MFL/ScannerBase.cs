using System;
using System.IO;

namespace MilaBex.Devices.MFL
{
    /// <summary>
    /// Geometry of the scanner: the distances from the scan head to the ends and sides of the
    /// machine (mm), the head width and the converter resolution.
    /// </summary>
    [Serializable]
    public class ScannerConfiguration
    {
        public int MarginStart;
        public int MarginEnd;
        public int MarginSide;
        public int ScanheadWidth;
        public int ADCBits;
    }

    /// <summary>
    /// An MFL floor scanner: it is configured with an MFLConfig, then captures scan lines of 320
    /// bytes (a 64-byte header, then 256 channels) into a stream until it is stopped, the end of
    /// the run is reached or, with auto stop, a reading passes the threshold. StateChanged tells
    /// each change of state, FinalPosition the encoder position where a capture ended.
    /// </summary>
    public abstract class ScannerBase : IDisposable
    {
        public enum State
        {
            Disconnected,
            Connected,
            Idle,
            NoCalibration,
            Ready,
            Waiting,
            Scanning,
            I_am_Scanning,
            Calibrating,
            Resetting,
            Error
        }

        public enum ManualMoveDir
        {
            Stop,
            Forward,
            Reverse
        }

        public const int LineLength = 320;
        public const int HeaderLength = 64;

        /// <summary>
        /// The geometry last sent to a scanner.
        /// </summary>
        public static MFLConfig Config;

        public delegate void StateChangedHandler(State state);
        public delegate void PositionHandler(int position);

        public event StateChangedHandler StateChanged;
        public event PositionHandler FinalPosition;

        public State CurrentState { get; private set; }

        public State GetState()
        {
            return CurrentState;
        }

        protected void SetState(State state)
        {
            CurrentState = state;
            StateChanged?.Invoke(state);
        }

        protected void OnFinalPosition(int position)
        {
            FinalPosition?.Invoke(position);
        }

        public abstract string GetSerial();
        public abstract void SetConfig(MFLConfig config);
        public abstract void SendConfig(ref MFLConfig config);
        public abstract void Reset();
        public abstract void StartCapture(Stream target, bool autoStop, int autoStopThreshold = 0);
        public abstract void SetAutoStop(bool autoStop, int threshold);
        public abstract void StopCapture(int reason);
        public abstract void ManualMove(ManualMoveDir direction);
        public abstract void StartPositionStream();

        public virtual void Dispose()
        {
        }
    }
}
