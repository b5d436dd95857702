// Stand-in for AForge.Video / AForge.Video.DirectShow (webcam capture through DirectShow, a device):
// the device list is empty, so no camera is found and no frame is ever raised.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString)
        {
            MonikerString = monikerString;
            Name = monikerString;
        }

        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a DirectShow category: none here (no camera).</summary>
    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; internal set; }
    }

    /// <summary>A capture device: none can be opened here, so starting it fails.</summary>
    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

        public event NewFrameEventHandler NewFrame { add { } remove { } }

        public event NewFrameEventHandler SnapshotFrame { add { } remove { } }

        public string Source { get; private set; }

        public VideoCapabilities[] VideoCapabilities { get { return new VideoCapabilities[0]; } }

        public VideoCapabilities VideoResolution { get; set; }

        public VideoCapabilities SnapshotResolution { get; set; }

        public bool ProvideSnapshots { get; set; }

        public bool IsRunning { get { return false; } }

        public void Start()
        {
            throw new InvalidOperationException("No video capture device: " + Source);
        }

        public void Stop()
        {
        }

        public void WaitForStop()
        {
        }
    }
}
