/*
 * Declares an internal class with only an empty constructor.
 */
namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    class MeasurementType
    {
        


        public MeasurementType()
        {
        }
    }
}
