/*
 * Declares access to a read-only selected object plus a Refresh request.
 */
namespace ZENRITIX.Core.Services
{
    public interface IPropertyEditorService
    {
        object SelectedObject { get; }

        void Refresh();
    }
}
