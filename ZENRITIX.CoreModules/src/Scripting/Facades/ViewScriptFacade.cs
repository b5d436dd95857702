using ZENRITIX.Core.Scripting;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    /// <summary>
    /// Facade for the View entity
    /// </summary>
    public class ViewScriptFacade : LayoutItemScriptFacade, IViewScriptFacade
    {
        internal View view;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewScriptFacade"/> class.
        /// </summary>
        public ViewScriptFacade(LayoutManager layoutManager, View view) : base(layoutManager)
        {
            this.view = view;
        }

        /// <summary>
        /// Gets or sets the name of teh view.
        /// </summary>
        public string Name
        {
            get
            {
                return view.Name;
            }
            set
            {
                using (LayoutController controller = new LayoutController())
                {
                    view.Name = value;
                    controller.UpdateView(view);
                }
            }
        }

        /// <summary>
        /// Adds a ScanGroupLayer to the given view.
        /// </summary>
        /// <param name="scanGroupLayerScriptFacade">The ScanGroupLayer to add.</param>
        public void AddLayer(IScanGroupLayerScriptFacade scanGroupLayerScriptFacade)
        {
            using (LayoutController controller = new LayoutController())
            {
                ScanGroupLayerScriptFacade sglsf = (ScanGroupLayerScriptFacade)scanGroupLayerScriptFacade;
                ViewLayer viewLayer = new ViewLayer()
                {
                    GateName = sglsf.ScanGroupLayer.LayerName,
                    ScanGroupId = sglsf.ScanGroupLayer.ScanGroupId,
                    ViewId = view.Id,
                    MeasurementType = (int)ZENRITIX.Data.MeasurementDataType.Unknown, //The MeasurementType does not exist for data only gates
                };

                controller.AddViewLayer(viewLayer);
            }
        }
    }
}
