using System;
using System.Linq;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Action for ungrouping items in the LayoutHome ribbon bar.
    /// </summary>
    public class UngroupGroupAction : LayoutAction
    {
        private GroupShape groupShape;

        /// <summary>
        /// Initializes an action for ungrouping items in the LayoutHome ribbon bar.
        /// </summary>
        /// <param name="layoutManager">A layout manager.</param>
        /// <param name="groupShape">Shape of the group of items which to ungroup.</param>
        public UngroupGroupAction(LayoutManager layoutManager, GroupShape groupShape) : base(layoutManager)
        {
            this.groupShape = groupShape;
            this.Name = TranslationManager.Instance.Translate("Ungroup_selection");
        }

        /// <summary>
        /// Carries out the ungrouping.
        /// </summary>
        protected override void ExecuteCore()
        {
            // Remove from drawing
            this.LayoutManager.Renderer.RemoveGroup(groupShape);

            // Remove group entry from database
            using (GroupController grController = new GroupController())
            {
                grController.RemoveGroup(groupShape.Group);
            }

            foreach (var groupable in groupShape.GroupedItems)
            {
                groupable.GroupId = 0;
            }

            this.LayoutManager.ForceDraw();
        }

        /// <summary>
        /// Undoes the action of ungrouping.
        /// </summary>
        protected override void UnExecuteCore()
        {
            this.LayoutManager.ActionManager.Execute(new CreateGroupAction(this.LayoutManager, this.groupShape), false);
        }
    }
}
