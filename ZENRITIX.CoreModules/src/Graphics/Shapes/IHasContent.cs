/*
 * A shape with an attached tool view model whose content window can be refreshed or removed.
 */
using ZENRITIX.Core.ViewModels;

namespace ZENRITIX.CoreModules.Graphics.Shapes
{
    public interface IHasContent
    {
        ToolItemViewModel ContentViewModel { get; set; }

        void RefreshContentWindow();

        void RemoveContentWindow();
    }
}
