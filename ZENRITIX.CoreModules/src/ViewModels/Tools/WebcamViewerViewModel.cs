/*
 * Tool window for a webcam. It lists the capture devices reported by IWebcamManagerService,
 * connects or disconnects the chosen one, and shows each incoming frame as CurrentFrame. The
 * constructor fetches the service, fills AvailableVideoDevices and subscribes to NewFrame. Frames
 * then arrive through NewFrame for as long as the service raises it. ConnectCommand switches
 * between connected and disconnected, and IsConnected records the result.
 */
using AForge.Video.DirectShow;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.Services;

using Milabex.WPF.Services;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using AForge.Video;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class WebcamViewerViewModel : ToolItemViewModel
    {
        private IWebcamManagerService webcamManagerService;
        private bool isConnected;
        private FilterInfo selectedVideoDevice;
        private BitmapImage currentFrame;

        /// <summary>
        /// Initialised at declaration, so the constructor can clear and refill it without creating
        /// a new collection.
        /// </summary>
        public ObservableCollection<FilterInfo> AvailableVideoDevices { get; private set; } = new ObservableCollection<FilterInfo>();

        public WebcamViewerViewModel()
        {
            ConfigureWindow();

            this.webcamManagerService = ServiceManager.GetService<IWebcamManagerService>();
            RefreshVideoDevices();

            IsConnected = false;
            webcamManagerService.NewFrame += WebcamManagerService_NewFrame;
        }

        /// <summary>
        /// Encodes the AForge frame as BMP into memory and decodes it into a WPF BitmapImage. The
        /// seek back to the start is needed because Save leaves the stream positioned at its end.
        /// Freeze lets the image be used from the UI thread even though it was built on whichever
        /// thread raised NewFrame.
        /// </summary>
        private void WebcamManagerService_NewFrame(object sender, NewFrameEventArgs e)
        {
            var ms = new MemoryStream();

            e.Frame.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            ms.Seek(0, SeekOrigin.Begin);

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;
            bi.EndInit();
            bi.Freeze();

            CurrentFrame = bi;
        }

        #region Properties

        public bool IsConnected
        {
            get { return isConnected; }
            set { Set(() => IsConnected, ref isConnected, value); }
        }

        #endregion

        #region Commands

        public ICommand ConnectCommand { get; set; }
        /// <summary>
        /// When connected, disconnects and clears IsConnected. Otherwise it passes
        /// SelectedVideoDevice, which may be null, to Connect, and IsConnected follows its true or
        /// false result.
        /// </summary>
        private void DoConnect(object param)
        {
            if(IsConnected)
            {
                webcamManagerService.Disconnect();
                IsConnected = false;
            }
            else
            {
                if(webcamManagerService.Connect(SelectedVideoDevice))
                {
                    IsConnected = true;
                }
                else
                {
                    IsConnected = false;
                }
            }
        }

        #endregion Commands

        /// <summary>
        /// Plain setter with no change notification; it is only read when connecting.
        /// </summary>
        public FilterInfo SelectedVideoDevice
        {
            get { return selectedVideoDevice; }
            set { selectedVideoDevice = value; }
        }

        public BitmapImage CurrentFrame 
        { 
            get { return currentFrame; }
            set { Set(() => CurrentFrame, ref currentFrame, value);}
        }

        #region Private methods

        /// <summary>
        /// Clears the list before adding, so repeated calls do not duplicate devices.
        /// </summary>
        private void RefreshVideoDevices()
        {
            AvailableVideoDevices.Clear();

            var videoDevices = webcamManagerService.GetVideoDevices();

            foreach (FilterInfo filterInfo in videoDevices)
            {
                AvailableVideoDevices.Add(filterInfo);
            }
        }

        #endregion Private methods

        private void ConfigureWindow()
        {
            this.Title = "Webcam Viewer";
        }
    }
}
