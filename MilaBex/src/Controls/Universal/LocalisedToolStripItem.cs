/*
 * A tool strip item that swaps its text for an image. UniversalEnabled shows the image from
 * SetImage as the background, saves and hides the text and sizes the item to the image, so
 * SetImage must be called first. UniversalDisabled restores automatic sizing, black text and the
 * saved text.
 */
using MilaBex.Controls.Universal;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
namespace MilaBex.Controls.Universal
{
    public class LocalisedToolStripItem : ToolStripItem, IUniversalControl
    {
        private bool _enabled;
        [Localizable(true)]
        private string _text;
        private Image _universalImage;

        public LocalisedToolStripItem()
        {
            _enabled = false;
            BackgroundImageLayout = ImageLayout.Center; //this will make sure they show up properly
        }

        public void SetImage(Image universal)
        {
            _universalImage = universal;
        }

        public void UniversalEnabled()
        {
            _enabled = true;
            BackgroundImage = _universalImage;
            ForeColor = Color.Transparent;

            _text = Text;
            Text = string.Empty;
            AutoSize = false;
            Size = new Size(_universalImage.Width, _universalImage.Height);
        }

        public void UniversalDisabled()
        {
            AutoSize = true;
            _enabled = false;
            BackgroundImage = null;
            ForeColor = Color.Black;

            Text = _text ?? Text;
        }
    }
}
