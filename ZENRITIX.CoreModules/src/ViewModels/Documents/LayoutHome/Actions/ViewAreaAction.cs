using System;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Action for viewing an area in the LayoutHome ribbon bar.
    /// </summary>
    public class ViewAreaAction : LayoutAction
    {
        private AreaShape areaShape;
        
        /// <summary>
        /// Initializes an action for viewing an area in the LayoutHome ribbon bar.
        /// </summary>
        /// <param name="layoutManager">A layout manager.</param>
        /// <param name="areaShape">Shape of a group of items which to view.</param>
        public ViewAreaAction(LayoutManager layoutManager, AreaShape areaShape) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("View_area");
            this.areaShape = areaShape;
        }

        /// <summary>
        /// Carries out the viewing.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (this.areaShape.ContentViewModel == null)
            {
                InspectionAreaViewerViewModel inspectionArea = new InspectionAreaViewerViewModel(this.LayoutManager, this.areaShape);
                areaShape.ContentViewModel = inspectionArea;
                
                ServiceManager.GetService<Core.Services.IWindowManagerService>().AddFloatingTool(areaShape.ContentViewModel);
            }
            else
            {
                ServiceManager.GetService<Core.Services.IWindowManagerService>().ActivateTool(areaShape.ContentViewModel);
            }
        }

        /// <summary>
        /// Undoes the action of viewing.
        /// </summary>
        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }
    }
}
