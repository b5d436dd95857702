using MilaBex.Controls.Universal;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace MilaBex.Controls.Universal
{
    /// <summary>
    /// A menu strip control that allows the easy application of menu items for panels.
    /// </summary>
    public class LocalisedMenuStrip : MenuStrip, IUniversalControl
    {
        private bool _enabled;
        [Localizable(true)]
        private string _text;
        private Image _universalImage;

        public LocalisedMenuStrip()
        {
            _enabled = false;

            BackgroundImageLayout = ImageLayout.Center; //this will make sure they show up properly
            LocalisedColorTable ct = new LocalisedColorTable();

            // Renderer supplies the translucent violet hover fill for menu items.
            Renderer = new LocalisedToolstripRenderer();
        }

        public void SetImage(Image universal)
        {
            _universalImage = universal;
        }

        /// <summary>
        /// Text is stashed and cleared so only the image is shown; call UniversalDisabled after
        /// this, or the saved text is lost.
        /// </summary>
        public void UniversalEnabled()
        {
            _enabled = true;
            _text = Text;
            Text = string.Empty;
        }

        public void UniversalDisabled()
        {
            _enabled = false;
            Text = _text ?? Text;
        }
    }
}
