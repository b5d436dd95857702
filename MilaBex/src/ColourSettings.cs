/*
 * Stores one colour gradient setting: a key, start and end ratios, and start and end colours. For
 * XML, the colours pass through proxy properties as ARGB integers. Equals compares colours by
 * ARGB, so a deserialized copy matches its source. Height is neither serialized, copied nor
 * compared.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace MilaBex
{
    [Serializable]
    public class ColourSettings  : IEquatable <ColourSettings>
    {
        /// <summary>
        /// The defaults are a zero key and zero ratios, with a gradient from red to blanched
        /// almond.
        /// </summary>
        public   ColourSettings()
        {
            PrimaryKey = 0;
            startRatio = 0;
            endRatio = 0;
            ColourStart = Color.Red;
            ColourEnd = Color.BlanchedAlmond;
        }

        public   ColourSettings(int primaryKey, float startRatio, float endRatio, Color startColour, Color endColor )
        {
            this.PrimaryKey = primaryKey;
            this.startRatio = startRatio;
            this.endRatio = endRatio;
            this.ColourStart = startColour;
            this.ColourEnd = endColor;
        }

        /// <summary>
        /// Copies every field except Height, which stays 0. A null argument throws on the first
        /// member access.
        /// </summary>
        public ColourSettings(ColourSettings settings)
        {
            this.PrimaryKey = settings.PrimaryKey;
            this.startRatio = settings.startRatio;
            this.endRatio = settings.endRatio;
            this.ColourStart = settings.ColourStart;
            this.ColourEnd = settings.ColourEnd;
        }
        
        /// <summary>
        /// Color.FromArgb returns an unnamed colour, so Color.Red comes back with the same ARGB
        /// value but is not equal under Color's own equality.
        /// </summary>
        [XmlElement("ColourStart")]public int XmlColourStart { get { return ColourStart.ToArgb(); } set { ColourStart = Color.FromArgb(value); } }
        [XmlElement("ColourEnd")] public int XmlColourEnd { get { return ColourEnd.ToArgb(); } set { ColourEnd = Color.FromArgb(value); } }

        [XmlIgnore] public Color ColourEnd;
        [XmlIgnore] public Color ColourStart;
        [XmlIgnore] public float Height;
        public int PrimaryKey;
        public float endRatio;
        public float startRatio;

        public override string ToString()
        {
            return "PrimaryKey : " + PrimaryKey + "\nStartRatio : " + startRatio + "\nEndRatio  : " + endRatio + "\nColourStart" +
                   ColourStart.ToArgb() + "\nColourEnd" + ColourEnd.ToArgb() + "\n";
        }

        public bool Equals(ColourSettings other)
        {
            if (other == null)
                return false;

            // Ratios are compared exactly as floats, with no tolerance.
            return startRatio == other.startRatio && endRatio == other.endRatio && PrimaryKey == other.PrimaryKey
                   && ColourStart.ToArgb() == other.ColourStart.ToArgb() && ColourEnd.ToArgb() == other.ColourEnd.ToArgb();
        }
    }
}
