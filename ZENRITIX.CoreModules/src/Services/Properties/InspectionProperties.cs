/*
 * Wraps an Inspection as an item of ObjectType.Inspection with no layout manager, passing its Id
 * to the base and exposing only its read-only name.
 */
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class InspectionProperties : BaseItemProperties
    {
        ZENRITIX.Data.EF.Inspection inspection;

        public InspectionProperties(ZENRITIX.Data.EF.Inspection inspection)
            : base(inspection, inspection.Id, ObjectType.Inspection, null)
        {
            this.inspection = inspection;
        }

        public string Name => inspection.Name;
    }
}
