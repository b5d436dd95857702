using System;
using System.IO;
using System.Xml.Serialization;

namespace MilaBex.SignalProcessing
{
    /// <summary>
    /// Limits used to tell top-side from bottom-side defects (TopBottomSettings.xml).
    /// </summary>
    [Serializable]
    public class TopBottomSetting
    {
        public double TopBottomRatio_Diff_Max;
        public double TopBottomRatio_Diff_Ratio;
    }

    public class TopBottomFiles
    {
        /// <summary>
        /// Reads the settings from an XML file. A missing file, or one that holds no settings,
        /// gives the default settings.
        /// </summary>
        public TopBottomSetting LoadSettings(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return new TopBottomSetting();
            try
            {
                using (var stream = File.OpenRead(file))
                    return (TopBottomSetting)new XmlSerializer(typeof(TopBottomSetting)).Deserialize(stream);
            }
            catch (InvalidOperationException)
            {
                return new TopBottomSetting();
            }
        }
    }
}
