/*
 * Holds a named kind of marker pin with an image path, and ToString returns Name so list controls
 * display the name.
 */
namespace ZENRITIX.Core.WPF
{
    public class MarkerPinType
    {
        public string Name { get; set; }
        public string ImageSource { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
