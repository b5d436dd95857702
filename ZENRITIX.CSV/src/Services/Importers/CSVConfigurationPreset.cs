/*
 * Holds one saved CSV import configuration as plain read-write properties that XmlSerializer can
 * write and read. The view model copies these values into its own properties when a preset is
 * selected, and copies them back before saving. MeasurementUnit is stored as the unit's text.
 */
using ZENRITIX.Core.IO;
using System;
using System.Xml.Serialization;

namespace ZENRITIX.CSV.Services.Importers {
    [Serializable]
    public class CSVConfigurationPreset : IPreset {
        public string Name { get; set; }
        public string Separator { get; set; }
        public bool QuotedValues { get; set; }
        public string QuoteCharacter { get; set; }
        public int HeaderRowsToSkip { get; set; }
        public int FooterRowsToSkip { get; set; }
        public int ColumnsToSkip { get; set; }
        public int ColumnsToDiscard { get; set; }
        public double HorizSampleSize { get; set; }
        public double VertSampleSize { get; set; }
        public double DataRangeMin { get; set; }
        public double DataRangeMax { get; set; }
        public string MeasurementUnit { get; set; }
        public bool IsBuiltinPreset { get; set; }
        public string Filename { get; set; }

        /// <summary>
        /// XmlIgnore keeps this constant extension, and the file-dialog filter below, out of the
        /// stored preset file.
        /// </summary>
        [XmlIgnore]
        public string FileExtension {
            get {
                return ".csvpreset";
            }
        }

        [XmlIgnore]
        public string FileDialogSearchString {
            get {
                return "CSV Preset (*.csvpreset)|*.csvpreset";
            }
        }

        public override string ToString() => Name;
    }
}
