/*
 * Holds one private static helper taking a file path and an AForge bilateral smoothing filter.
 */
namespace MilaBex.AForgeHelper
{
    using System.Windows.Forms;


    public class AForgeHelper
    {
        

        #region AForge

        

        static void Save(string file, AForge.Imaging.Filters.BilateralSmoothing bil)
        {
            
        }

        #endregion
    }
}
