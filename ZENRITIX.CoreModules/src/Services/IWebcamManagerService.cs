/*
 * Webcam capture through AForge: lists DirectShow video devices, connects to one, and raises
 * events for live frames and for snapshots.
 */
using System;
using AForge.Video;
using AForge.Video.DirectShow;

namespace ZENRITIX.CoreModules.Services
{
    public interface IWebcamManagerService
    {
        event EventHandler<NewFrameEventArgs> NewFrame;

        event EventHandler<NewFrameEventArgs> NewSnapshot;

        FilterInfoCollection GetVideoDevices();

        bool Connect(FilterInfo filterInfo);

        void Disconnect();
    }
}
