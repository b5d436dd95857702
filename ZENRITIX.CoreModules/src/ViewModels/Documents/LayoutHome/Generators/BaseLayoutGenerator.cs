/*
 * Base for generators that build layout content directly into a LayoutManager.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Generators
{
    public abstract class BaseLayoutGenerator
    {
        public abstract void Execute(LayoutManager layoutManager);
    }
}
