/*
 * Holds a named list of gradient regions that it reads from an XML file and writes back in the
 * same element layout. Load takes the name from the file name and parses each ColourSettings
 * element into a GradientRegion. Save writes the regions back with a running PrimaryKey and with
 * colours packed into integers by GetIntColor. GradientData builds a new object from this instance
 * on every get, and Clone deep-copies the regions. Load, or setting ColorRegions, must come before
 * Save or Clone, because colorRegions starts out null.
 */
using ZENRITIX.Core.Controls;
using Milabex.Core.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Xml.Linq;

namespace Milabex.WPF.Core
{
    public class ColorSettings
    {
        private string name;
        private List<GradientRegion> colorRegions;

        public GradientData GradientData
        {
            get
            {
                return GradientData.FromSettings(this);
            }
        }

        public void Load(string path)
        {
            string filename = Path.GetFileName(path);
            // Drops the last 15 characters of the file name, extension included. A file name
            // shorter than 15 characters makes Substring throw.
            name = filename.Substring(0, filename.Length - 15);

            var doc = XDocument.Load(path);

            // Descendants also matches nested elements. Single throws if a region lacks one of the
            // four values or has it more than once.
            colorRegions = (from s in doc.Root.Descendants("ColourSettings")
                            select new GradientRegion()
                            {
                                StartColor = XmlUtil.ParseColor(s.Descendants("ColourStart").Single().Value),
                                EndColor = XmlUtil.ParseColor(s.Descendants("ColourEnd").Single().Value),
                                StartRatio = XmlUtil.ParseDouble(s.Descendants("startRatio").Single().Value),
                                EndRatio = XmlUtil.ParseDouble(s.Descendants("endRatio").Single().Value)
                            }).ToList();
        }

        public ColorSettings Clone()
        {
            var clone = new ColorSettings();
            clone.Name = name;
            clone.ColorRegions = new List<GradientRegion>();
            foreach (var region in this.colorRegions)
            {
                clone.ColorRegions.Add(region.Clone());
            }
            return clone;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private int GetIntColor(Color color)
        {
            // On a little-endian machine these bytes read back as 0xFFRRGGBB. The colour's own
            // alpha is dropped and full opacity is forced, so pure red gives 0xFFFF0000, written
            // as -65536.
            byte[] bytes = { color.B, color.G, color.R, 0xFF };
            return BitConverter.ToInt32(bytes, 0);
        }

        public void Save(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                // The document is written as text lines, with element names matching the ones Load
                // reads.
                writer.WriteLine("<?xml version=\"1.0\" standalone=\"yes\"?>");
                writer.WriteLine("<Colour_Settings_To_save>");
                int i = 0;
                // Write regions
                foreach (var region in colorRegions)
                {
                    writer.WriteLine("<ColourSettings>");
                    // Numbers regions from 0 in list order; Load does not read this value back.
                    writer.WriteLine("<PrimaryKey>{0}</PrimaryKey>", i++);
                    writer.WriteLine("<startRatio>{0}</startRatio>", region.StartRatio);
                    writer.WriteLine("<endRatio>{0}</endRatio>", region.EndRatio);
                    writer.WriteLine("<ColourStart>{0}</ColourStart>", GetIntColor(region.StartColor));
                    writer.WriteLine("<ColourEnd>{0}</ColourEnd>", GetIntColor(region.EndColor));
                    writer.WriteLine("</ColourSettings>");
                }
                writer.WriteLine("</Colour_Settings_To_save>");

                writer.Flush();
            }
        }

        public List<GradientRegion> ColorRegions
        {
            get { return colorRegions; }
            set { colorRegions = value; }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
