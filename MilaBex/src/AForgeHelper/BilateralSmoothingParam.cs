/*
 * Stores the seven settings of an AForge BilateralSmoothing filter in a serializable class with
 * read-write properties, so the settings can be kept apart from a live filter. One constructor
 * copies them out of an existing filter, and GetFilter builds a new filter from them, giving a
 * round trip between filter and plain data.
 */
namespace MilaBex.AForgeHelper
{
    using System.Xml.Serialization;

    using AForge.Imaging.Filters;


    [System.Serializable]
    public class BilateralSmoothingParam
    {
        #region Constructors and Destructors

        /// <summary>
        /// Lets a serializer create an empty instance and then fill each property; until set,
        /// values stay at type defaults.
        /// </summary>
        public BilateralSmoothingParam()
        {
        }

        public BilateralSmoothingParam(BilateralSmoothing bil)
        {
            this.ColorFactor = bil.ColorFactor;
            this.ColorPower = bil.ColorPower;
            this.EnableParallelProcessing = bil.EnableParallelProcessing;
            this.KernelSize = bil.KernelSize;
            this.LimitKernelSize = bil.LimitKernelSize;
            this.SpatialFactor = bil.SpatialFactor;
            this.SpatialPower = bil.SpatialPower;
        }

        #endregion

        #region Public Methods and Operators

        public BilateralSmoothing GetFilter()
        {
            // LimitKernelSize is set before KernelSize, so any check the filter makes on the size
            // sees the restored limit flag.
            BilateralSmoothing bilateralSmoothing = new BilateralSmoothing
            {
                ColorFactor = this.ColorFactor,
                ColorPower = this.ColorPower,
                EnableParallelProcessing = this.EnableParallelProcessing,
                LimitKernelSize = this.LimitKernelSize,
                KernelSize = this.KernelSize,
                SpatialFactor = this.SpatialFactor,
                SpatialPower = this.SpatialPower
            };

            // Each call returns a new filter, so changes to it do not touch these settings.
            return bilateralSmoothing;
        }

        #endregion

        #region Public Properties

        #region Properties

        public double ColorFactor { get; set; }

        public double ColorPower { get; set; }

        public int KernelSize { get; set; }

        public bool LimitKernelSize { get; set; }

        public bool EnableParallelProcessing { get; set; }

        public double SpatialFactor { get; set; }

        public double SpatialPower { get; set; }

        #endregion

        #endregion
    }
}
