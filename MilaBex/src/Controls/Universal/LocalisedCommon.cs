using System.Drawing;
using System.Drawing.Imaging;

namespace MilaBex.Controls.Universal
{
    /// <summary>
    /// Shared brand brushes and colours for the controls; each control makes its own instance, so
    /// changes to one instance do not reach others.
    /// </summary>
    public class LocalisedCommon
    {
        public Brush FillBrush;
        public Brush FillBrushChecked = Brushes.Green;
        public Brush FillBrushDisabled = Brushes.LightGray;
        public Brush FillBrushDisabledChecked = Brushes.DarkGray;
        public Brush TextBrush = Brushes.White;
        public Brush TextBrushDisabled = Brushes.Gray;
        public Color MilaBexPurple = Color.FromArgb(84, 22, 110);

        public LocalisedCommon()
        {
            // The purple fill is built from MilaBexPurple, so changing that colour after
            // construction does not change FillBrush.
            FillBrush = new SolidBrush(MilaBexPurple);
        }

        /// <summary>
        /// attribute used to draw the image in grayscale
        /// </summary>
        /// <returns>attribute represented as an ImageAttribute value</returns>
        public ImageAttributes GreyAttributes()
        {
            ImageAttributes ia = new ImageAttributes();
            // Each output channel is 0.3 R + 0.59 G + 0.11 B of the source, giving luminance
            // greyscale; alpha passes through unchanged.
            ColorMatrix cm = new ColorMatrix(new float[][]
            {
                new[]{0.3f, 0.3f, 0.3f, 0, 0},
                new[]{0.59f, 0.59f, 0.59f, 0, 0},
                new[]{0.11f, 0.11f, 0.11f, 0, 0},
                new float[] {0, 0, 0, 1, 0},
                new float[] {0, 0, 0, 0, 1}
            });
            ia.SetColorMatrix(cm);
            return ia;
        }
    }
}
