/*
 * Hands out a layout manager for a layout id and releases it again.
 */
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.Services
{
    public interface ILayoutManagerService
    {
        NewLayoutManager GetLayoutManager(int layoutId);

        void RemoveLayoutManager(NewLayoutManager layoutManager);
    }
}
