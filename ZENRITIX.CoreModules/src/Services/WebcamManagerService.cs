using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using System;
using AForge.Video;
using AForge.Video.DirectShow;
using Milabex.WPF.Services;
using ZENRITIX.CoreModules.ViewModels.Tools;

namespace ZENRITIX.CoreModules.Services
{
    public class WebcamManagerService : Service, IWebcamManagerService
    {
        private WebcamViewerViewModel webcamViewerViewModel;

        public event EventHandler<NewFrameEventArgs> NewFrame;

        public event EventHandler<NewFrameEventArgs> NewSnapshot;

        public VideoCaptureDevice ActiveDevice { get; private set; }
        
        public WebcamManagerService()
        {
        }

        public FilterInfoCollection GetVideoDevices()
        {
            return new FilterInfoCollection(FilterCategory.VideoInputDevice);
        }

        public bool Connect(FilterInfo filterInfo)
        {
            try
            {
                ActiveDevice = new VideoCaptureDevice(filterInfo.MonikerString);

                ActiveDevice.NewFrame += OnNewFrame;
                ActiveDevice.SnapshotFrame += OnSnapshotFrame;
                ActiveDevice.VideoResolution = GetBestVideoCapabilities();
                ActiveDevice.ProvideSnapshots = true;
                ActiveDevice.SnapshotResolution = GetBestSnapshotCapabilities();
                ActiveDevice.Start();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private VideoCapabilities GetBestVideoCapabilities()
        {
            VideoCapabilities result = ActiveDevice.VideoCapabilities[0];

            foreach (VideoCapabilities capabilities in ActiveDevice.VideoCapabilities)
            {
                if (capabilities.FrameSize.Width > result.FrameSize.Width)
                {
                    result = capabilities;
                }
            }

            return result;
        }

        private VideoCapabilities GetBestSnapshotCapabilities()
        {
            VideoCapabilities result = ActiveDevice.VideoCapabilities[0];

            foreach (VideoCapabilities capabilities in ActiveDevice.VideoCapabilities)
            {
                if (capabilities.FrameSize.Width > result.FrameSize.Width)
                {
                    result = capabilities;
                }
            }

            return result;
        }

        public void Disconnect()
        {
            if (ActiveDevice != null)
            {
                ActiveDevice.NewFrame -= OnNewFrame;
                ActiveDevice.SnapshotFrame -= OnSnapshotFrame;
                ActiveDevice.Stop();
                ActiveDevice.WaitForStop();
                ActiveDevice = null;
            }
        }

        private void OnSnapshotFrame(object sender, NewFrameEventArgs eventArgs)
        {
            if (NewSnapshot != null)
            {
                NewSnapshot(this, eventArgs);
            }
        }

        private void OnNewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            if (NewFrame != null)
            {
                NewFrame(this, eventArgs);
            }
        }

        internal void CreateWindow()
        {
            webcamViewerViewModel = new WebcamViewerViewModel();
            ServiceManager.GetService<IWindowManagerService>().RegisterTool(webcamViewerViewModel, true);
        }
    }
}
