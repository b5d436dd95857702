using System.Drawing;
using MilaBex.Controls;
using MilaBex.Controls.Universal;
using Xunit;

namespace MilaBex.Tests
{
    public class ControlTests
    {
        [Fact]
        public void AutoStopDisplayCollapsedToZeroHeightKeepsWorking()
        {
            using (var display = new AutoStopDisplay { Size = new Size(128, 50) })
            {
                display.Size = new Size(128, 0);
                display.AddScanline(new byte[128]);
            }
        }

        [Fact]
        public void UniversalDisabledBeforeEnabledKeepsTheCaption()
        {
            using (var radio = new LocalisedRadioButton { Text = "Scan" })
            using (var button = new LocalisedButton { Text = "Save" })
            using (var label = new LocalisedLabel { Text = "Plate" })
            {
                radio.UniversalDisabled();
                button.UniversalDisabled();
                label.UniversalDisabled();
                Assert.Equal("Scan", radio.Text);
                Assert.Equal("Save", button.Text);
                Assert.Equal("Plate", label.Text);
            }
        }

        [Fact]
        public void UniversalRadioButtonInButtonAppearancePaintsItsImage()
        {
            using (var image = new Bitmap(40, 20))
            using (var radio = new LocalisedRadioButton { Text = "Scan", Appearance = System.Windows.Forms.Appearance.Button })
            using (var shown = new Bitmap(40, 20))
            {
                using (var g = Graphics.FromImage(image))
                    g.Clear(Color.Red);
                radio.SetImage(image);
                radio.UniversalEnabled();
                radio.DrawToBitmap(shown, new Rectangle(0, 0, 40, 20));
                Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(20, 10).ToArgb());
            }
        }
    }
}
