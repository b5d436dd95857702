/*
 * A list of Gate objects that is loaded from and saved to one XML file as a whole through
 * XmlGeneric.
 */
using System.Collections.Generic;

namespace MilaBex
{
    public class Gates : List<Gate>
    {
        public static Gates LoadFromFile(string filename)
        {
            return XmlGeneric.LoadFromFile<Gates>(filename);
        }

        public static void SaveToFile(string filename, Gates details)
        {
            XmlGeneric.SaveToXml(filename, details);
        }
    }
}
