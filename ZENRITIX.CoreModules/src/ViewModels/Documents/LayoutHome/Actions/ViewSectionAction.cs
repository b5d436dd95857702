using System;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Tools;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Action for viewing a section of data in the LayoutHome ribbon bar.
    /// </summary>
    public class ViewSectionAction : LayoutAction
    {
        private SectionShape sectionShape;

        /// <summary>
        /// Initializes an action for viewing a section of data in the LayoutHome ribbon bar.
        /// </summary>
        /// <param name="layoutManager">A layout manager.</param>
        /// <param name="sectionShape">Shape of a section of data which to view.</param>
        public ViewSectionAction(LayoutManager layoutManager, SectionShape sectionShape) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("View_section");
            this.sectionShape = sectionShape;
        }

        protected override void ExecuteCore()
        {
            if (this.sectionShape.ContentViewModel == null)
            {
                switch (this.sectionShape.Section.Type)
                {
                    case (int)SectionType.BScanProfileItem:
                        this.sectionShape.ContentViewModel = new ProfileViewerViewModel(LayoutManager, sectionShape) { BScan = this.sectionShape.Section };
                        break;
                    case (int)SectionType.BScanStack:
                        this.sectionShape.ContentViewModel = new BScanViewerViewModel(LayoutManager, sectionShape) { BScan = this.sectionShape.Section };
                        break;
                }

                if (this.sectionShape.ContentViewModel != null)
                    ServiceManager.GetService<IWindowManagerService>().AddFloatingTool(sectionShape.ContentViewModel);
            }
            else
            {
                ServiceManager.GetService<IWindowManagerService>().ActivateTool(sectionShape.ContentViewModel);
            }
        }

        protected override void UnExecuteCore()
        {
            throw new NotSupportedException();
        }
    }
}
