/*
 * A tab page that, in universal mode, shows the image at the index given by SetImageIndex (0 until
 * set) and hides its text. Leaving universal mode sets ImageIndex to -1 and restores the saved
 * text, or keeps the current text if universal mode was never entered.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace MilaBex.Controls.Universal
{
    public class LocalisedTabPage : TabPage, IUniversalControl
    {
        private bool _enabled;
        [Localizable(true)]
        private string _text;
        private Image _universalImage;
        private int _index;

        public LocalisedTabPage()
        {
            _enabled = false;
            BackgroundImageLayout = ImageLayout.Center; //this will make sure they show up properly
            DoubleBuffered = true;
        }

        public void SetImage(Image universal)
        {
            _universalImage = universal;
        }

        public void UniversalEnabled()
        {
            _enabled = true;
            ImageIndex = _index;
            _text = Text;
            Text = string.Empty;
        }

        public void UniversalDisabled()
        {
            _enabled = false;
            ImageIndex = -1;
            Text = _text ?? Text;
        }

        public void SetImageIndex(int universal)
        {
            _index = universal;
        }
    }
}
