/*
 * Adapts a group shape for the property grid, exposing the group's name and hiding its Id and
 * ObjectType.Group from the grid as searchable values. Name edits are sent as an
 * EditPropertyAction through the layout manager's ActionManager. The layout manager must be
 * non-null for a name change, because the setter calls it without a check.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class GroupProperties : BaseItemProperties, IHasNotes
    {
        GroupShape groupShape;

        /// <summary>
        /// The group's Id and ObjectType.Group become the base item's id and type.
        /// </summary>
        public GroupProperties(GroupShape groupShape, LayoutManager layoutManager)
            : base(groupShape, groupShape.Group.Id, ObjectType.Group, layoutManager)
        {
            this.groupShape = groupShape;
        }

        // User defined properties
        [TranslatableCategory("ZENRITIX.CoreModules::Category_general")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Name")]
        public string Name
        {
            get { return groupShape.Group.Name; }
            set
            {
                // Only a differing name executes an action, so re-entering the same name does
                // nothing.
                if (groupShape.Group.Name != value)
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<string>(LayoutManager, this, groupShape.Group, () => groupShape.Group.Name, value), true);
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_general")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Notes")]
        public string _Notes
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        // Searchable properties
        [Browsable(false)]
        public int EntityId => groupShape.Group.Id;

        [Browsable(false)]
        public ObjectType EntityType => ObjectType.Group;
    }
}
