/*
 * Holds a named preset that can be saved as XML and keeps a list of OmniScan import layers. The
 * name, built-in flag and filename are set through the base class Set helper. The file extension
 * and file dialog filter are fixed values that are left out of serialization.
 */
using ZENRITIX.Core.IO;
using Milabex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZENRITIX.Minoza.Services.Importers
{
    [Serializable]
    public class OmniScanConfigurationPreset : ViewModelBase, IPreset
    {
        private string name;
        private bool isBuiltinPreset;
        private string filename;

        public string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }

        public bool IsBuiltinPreset
        {
            get { return isBuiltinPreset; }
            set { Set(() => IsBuiltinPreset, ref isBuiltinPreset, value); }
        }

        public string Filename
        {
            get { return filename; }
            set { Set(() => Filename, ref filename, value); }
        }

        /// <summary>
        /// Returning Name lets list controls show the preset by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Serialized as a Layers element that holds one Layer element per entry.
        /// </summary>
        [XmlArray("Layers")]
        [XmlArrayItem("Layer")]
        public List<OmniScanImportLayer> Layers { get; set; } = new List<OmniScanImportLayer>();

        [XmlIgnore]
        public string FileExtension
        {
            get
            {
                return ".omnipreset";
            }
        }

        [XmlIgnore]
        public string FileDialogSearchString
        {
            get
            {
                return $"OmniScan Preset (*{FileExtension})|*{FileExtension}";
            }
        }
    }
}
