/*
 * Exposes an inspection to scripts: its id and name, and finding or creating layouts that belong
 * to it. Layout facades are built on the manager that LayoutManager.GetInstance returns for this
 * inspection and layout, so scripts work through that manager's renderer and shapes.
 */
using ZENRITIX.Core.Scripting;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class InspectionScriptFacade : IInspectionScriptFacade
    {
        private Data.EF.Location location;
        private Data.EF.Inspection inspection;

        public InspectionScriptFacade(Data.EF.Location location, Data.EF.Inspection inspection)
        {
            this.location = location;
            this.inspection = inspection;
        }

        public int Id
        {
            get
            {
                return this.inspection.Id;
            }
        }

        public int ObjectType
        {
            get
            {
                // A fixed type code is reported for every inspection, unlike the location facades,
                // which report the stored location type.
                return 100;
            }
        }

        public string Name
        {
            get
            {
                return this.inspection.Name;
            }
            set
            {
                using (var controller = new Data.Controllers.InspectionController())
                {
                    this.inspection.Name = value;
                    controller.UpdateInspection(this.inspection);
                }
            }
        }

        public ILayoutScriptFacade GetLayout(string name)
        {
            using (var controller = new Data.Controllers.LayoutController())
            {
                // The layout is looked up by this inspection and the name.
                var layout = controller.GetLayout(this.inspection, name);
                return new LayoutScriptFacade(LayoutManager.GetInstance(this.inspection, layout));
            }
        }

        public ILayoutScriptFacade CreateLayout(string name)
        {
            using (var controller = new Data.Controllers.LayoutController())
            {
                // Description starts empty; the layout is saved through AddLayout before a manager
                // is obtained for it.
                var layout = new Data.EF.Layout()
                {
                    Name = name,
                    InspectionId = this.inspection.Id,
                    Description = ""
                };
                controller.AddLayout(layout);
                return new LayoutScriptFacade(LayoutManager.GetInstance(this.inspection, layout));
            }
        }
    }
}
