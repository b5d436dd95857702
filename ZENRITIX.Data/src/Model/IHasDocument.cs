/*
 * Objects that can open a document through one parameterless method.
 */
namespace ZENRITIX.Data.Model
{
    public interface IHasDocument
    {
        void OpenDocument();
    }
}
