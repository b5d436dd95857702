/*
 * A report layer list identified by its owner's id.
 */
namespace ZENRITIX.CoreModules.Reporting.Model
{
    public interface ILayerList
    {
        int OwnerId { get; }
    }
}
