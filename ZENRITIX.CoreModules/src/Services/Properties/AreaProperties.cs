/*
 * Adapts an area shape for display and editing in a property grid, reading its name and label
 * colour from the shape and its area record. Name edits are sent as an EditPropertyAction through
 * the layout manager's ActionManager. Label colour edits go through a SetPropertyAction when a
 * layout manager is present, and are written straight onto the shape otherwise. EntityId and
 * EntityType are hidden from the grid and report the area's Id with ObjectType.Anomaly.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;
using System.Windows.Media;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class AreaProperties : BaseItemProperties, IHasNotes
    {
        private AreaShape areaShape;

        /// <summary>
        /// The area's Id and ObjectType.Anomaly become the base item's id and type, so this area is
        /// tagged with the same type as a modification.
        /// </summary>
        public AreaProperties(AreaShape areaShape, LayoutManager layoutManager) :
            base(areaShape, areaShape.Area.Id, ObjectType.Anomaly, layoutManager)
        {
            this.areaShape = areaShape;
        }

        // Searchable properties
        [Browsable(false)]
        public int EntityId => areaShape.Area.Id;

        [Browsable(false)]
        public ObjectType EntityType => ObjectType.Anomaly;

        // User defined properties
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

        [TranslatableCategory("ZENRITIX.CoreModules::Category_general")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Name")]
        public string Name
        {
            get { return areaShape.Area.Name; }
            set
            {
                // Skipping unchanged names means re-entering the same text executes no action.
                if (areaShape.Area.Name != value)
                    LayoutManager.ActionManager.Execute(new EditPropertyAction<string>(LayoutManager, this, areaShape.Area, () => areaShape.Area.Name, value), true);
            }
        }

        [TranslatableCategory("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Label_Colour")]
        [TranslatableDescription("ZENRITIX.CoreModules::Label_Colour_description")]
        public System.Windows.Media.Color LabelColor
        {
            get
            {
                // The shape's colour is nullable; an unset colour shows as white instead of
                // failing on Value.
                if (areaShape.LabelColor != null)
                    return areaShape.LabelColor.Value.ToWpfColor();

                return Colors.White;
            }
            set
            {
                // Alpha is forced to 255 so only opaque colours are stored; for example ARGB (128,
                // 10, 20, 30) becomes (255, 10, 20, 30).
                value = Color.FromArgb(255, value.R, value.G, value.B);

                // Without a layout manager no action can run, so the colour is converted and
                // assigned to the shape directly.
                if (LayoutManager != null)
                    LayoutManager.ActionManager.Execute(new SetPropertyAction(this, "LabelColor", value.ToSharpDXColor4(), LayoutManager), true);
                else
                    areaShape.LabelColor = (SharpDX.Color)value.ToSharpDXColor4();
                // The change is raised in both branches so the grid re-reads the stored, opaque
                // colour.
                this.RaisePropertyChanged(() => LabelColor);
            }
        }
    }
}
