/*
 * Groups items under a newly stored group record and registers the group shape with the renderer.
 * Each execute adds and saves a fresh Group entity, then either builds a GroupShape around the
 * given items or points an existing shape at the new entity. Item group ids that refer to groups
 * the shape manager no longer knows are cleared, and items whose id is 0 take the new id. Undo
 * runs an ungroup action through the action manager.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.Controllers;
using System.Collections.Generic;
using System.Linq;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class CreateGroupAction : LayoutAction
    {
        IEnumerable<IGroupable> groupedItems;
        GroupShape groupShape;

        public CreateGroupAction(LayoutManager layoutManager,
            IEnumerable<IGroupable> groupedItems) : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Group_selection"); ;
            this.groupedItems = groupedItems;
        }

        public CreateGroupAction(LayoutManager layoutManager,
            GroupShape existingShape) : base(layoutManager)
        {
            this.groupShape = existingShape;
            this.groupedItems = groupShape.GroupedItems;
        }

        /// <summary>
        /// Clears a stale group id: a non-zero id with no matching group in the shape manager
        /// becomes 0. An item tagged 7 with no group 7 therefore ends up with the new group's id.
        /// Null and 0 are left untouched.
        /// </summary>
        private void ValidateGroup(IGroupable groupable)
        {
            if (groupable.GroupId.HasValue)
            {
                if (groupable.GroupId.Value != 0)   // files from Planimeter 2.0 may have group 0 to an ungrouped item
                {
                    if (LayoutManager.Renderer.ShapeManager.GetGroup(groupable.GroupId.Value) == null)
                    {
                        groupable.GroupId = 0;
                    }
                }
            }
        }

        protected override void ExecuteCore()
        {
            using (GroupController gc = new GroupController())
            {
                var entity = new Data.EF.Group()
                {
                    LayoutId = LayoutManager.Layout.Id,
                    AllowUngroup = true
                };

                gc.AddGroup(entity);
                // The group is saved before its Id is copied to the items below.
                gc.SaveChanges();

                if (groupShape == null)
                {
                    groupShape = new GroupShape(entity, LayoutManager);
                    groupShape.GroupedItems.AddRange(groupedItems);
                }
                else
                {
                    groupShape.Group = entity;
                    groupShape.Entity = entity;
                }

                foreach (var gb in groupShape.GroupedItems)
                {
                    ValidateGroup(gb);

                    // A null GroupId is not equal to 0, so items without any id keep null. Items
                    // whose existing group is still known keep that id.
                    if (gb.GroupId == 0)
                        gb.GroupId = entity.Id;
                }

                groupShape.CalculateBounds();
                LayoutManager.Renderer.AddGroup(groupShape);
                LayoutManager.Selection.Clear();

                LayoutManager.ForceDraw();
            }
        }




        protected override void UnExecuteCore()
        {
            this.LayoutManager.ActionManager.Execute(new UngroupGroupAction(this.LayoutManager, groupShape));
        }
    }
}
