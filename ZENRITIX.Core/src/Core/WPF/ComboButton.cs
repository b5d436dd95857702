/*
 * A ComboBox that also stores an image path string in ImageSource, which the class itself never
 * reads.
 */
using System.Windows.Controls;

namespace ZENRITIX.Core.WPF
{
    public class ComboButton : ComboBox
    {
        private string imageSource;

        public ComboButton()
        {
        }

        public string ImageSource
        {
            get
            {
                return imageSource;
            }

            set
            {
                imageSource = value;
            }
        }
    }
}
