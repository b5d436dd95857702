/*
 * A menu item that keeps an image given through SetImage and shows it as its Image while universal
 * mode is on, then clears the Image when universal mode is turned off; calling UniversalEnabled
 * before SetImage leaves the item without an image.
 */
using MilaBex.Controls.Universal;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MilaBex.Controls.Universal
{
    public class LocalisedMenuItem : ToolStripMenuItem, IUniversalControl
    {
        private bool _enabled;
        [Localizable(true)]
        private string _text;
        private Image _universalImage;

        public LocalisedMenuItem()
        {
            BackgroundImageLayout = ImageLayout.Center;
        }

        public void SetImage(Image universal)
        {
            _universalImage = universal;
        }

        public void UniversalEnabled()
        {
            _enabled = true;
            Image = _universalImage;
        }

        public void UniversalDisabled()
        {
            _enabled = false;
            Image = null;
        }
    }
}
