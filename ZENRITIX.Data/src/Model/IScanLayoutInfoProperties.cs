/*
 * One method that raises a property-change notification for a named property.
 */
namespace ZENRITIX.Data.Model
{
    public interface IScanLayoutInfoProperties
    {
        void RaisePropertyChanged(string name);
    }
}
