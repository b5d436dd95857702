/*
 * Pairs a display name with a colour settings list, and ToString returns only the name for
 * display.
 */
namespace Floormap3D.Panels
{
    public class ColorSettingEntry
    {
        public string Name;
        public MilaBex.ColourSettingsList Colors;

        public ColorSettingEntry(string name, MilaBex.ColourSettingsList csl)
        {
            this.Name = name;
            this.Colors = csl;
        }

        public override string ToString() { return Name; }
    }
}
