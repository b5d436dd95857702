/*
 * Keeps four double settings in a serializable class with a parameterless constructor; unlike the
 * bilateral counterpart, nothing here converts them to or from a filter.
 */
namespace MilaBex.AForgeHelper
{
    using System.Xml.Serialization;

    using AForge.Imaging.Filters;


    [System.Serializable]
    public class ModulatingFilterParam
    {
        #region Constructors and Destructors

        public ModulatingFilterParam()
        {
        }

        #endregion

        #region Public Properties

        #region Properties

        public double Compress { get; set; }

        public double Gain { get; set; }

        public double Shift { get; set; }

        public double Log { get; set; }

        #endregion

        #endregion
    }
}
