/*
 * Pairs a display name with a BlendMode and offers three shared presets, Minimum, Maximum and
 * Overlay, each holding the BlendMode member of the same name; ToString returns only the name, so
 * anything that formats an instance as text shows that name.
 */
namespace ZENRITIX.CoreModules.Graphics
{
    public class CompositorType
    {
        public static readonly CompositorType Minimum = new CompositorType("Minimum", ZENRITIX.CoreModules.Graphics.BlendMode.Minimum);
        public static readonly CompositorType Maximum = new CompositorType("Maximum", ZENRITIX.CoreModules.Graphics.BlendMode.Maximum);
        public static readonly CompositorType Overlay = new CompositorType("Overlay", ZENRITIX.CoreModules.Graphics.BlendMode.Overlay);

        public CompositorType(string name, BlendMode blendMode)
        {
            Name = name;
            BlendMode = blendMode;
        }

        public string Name { get; set; }

        public BlendMode BlendMode { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
