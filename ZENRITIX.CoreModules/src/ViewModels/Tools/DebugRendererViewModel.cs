/*
 * Holds a PNG snapshot of a SharpDX render target as a frozen WPF BitmapImage that a view can bind
 * to.
 */
using ZENRITIX.Core.ViewModels;
using SharpDX.Toolkit.Graphics;
using System.IO;
using System.Windows.Media.Imaging;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class DebugRendererViewModel : ToolItemViewModel
    {
        public DebugRendererViewModel()
        {
            Title = "Debug Renderer";
        }
        private BitmapImage bitmapImage;

        public BitmapImage BitmapImage
        {
            get
            {
                return bitmapImage;
            }
            set
            {
                Set(() => BitmapImage, ref bitmapImage, value);
            }
        }

        public void SetBitmap(RenderTarget2D texture2D)
        {
            var memory = new MemoryStream();
            texture2D.Save(memory, ImageFileType.Png);
            
            // Saving leaves the stream positioned at its end; rewinding lets BitmapImage decode
            // from the first byte.
            memory.Seek(0, SeekOrigin.Begin);

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = memory;
            image.EndInit();
            // Freezing makes the image read-only, so it can be used on threads other than the one
            // that built it.
            image.Freeze();

            BitmapImage = image;
        }
    }
}
