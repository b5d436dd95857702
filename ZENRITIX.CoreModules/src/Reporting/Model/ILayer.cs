/*
 * A report element that exposes its layer name.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
    public interface ILayer
    {
        string LayerName { get; }
    }
}
