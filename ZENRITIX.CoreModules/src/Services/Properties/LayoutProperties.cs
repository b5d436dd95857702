/*
 * Wraps a layout in the base property-change support and adds no properties of its own.
 */
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class LayoutProperties : BaseProperties
    {
        public LayoutProperties(ZENRITIX.Data.EF.Layout layout)
            : base(layout)
        {
        }
    }
}
