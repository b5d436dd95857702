/*
 * Passes a single numeric value to a compass display.
 */
namespace ZENRITIX.CoreModules.Services
{
    public interface ICompassViewerService
    {
        void SetCompass(double value);
    }
}
