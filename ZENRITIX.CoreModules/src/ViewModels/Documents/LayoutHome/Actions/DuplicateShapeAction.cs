/*
 * Duplicates one shape as an undoable layout action. Executing clones the shape through
 * ICloneable, recalculates the copy's bounds and redraws. Undoing removes the copy from the
 * renderer and from storage. Removal recurses through groups, so each member shape goes before the
 * group record itself.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class DuplicateShapeAction : LayoutAction
    {
        private IShape shapeToDuplicate;
        /// <summary>
        /// Stays null when the source shape is not ICloneable, and undo then does nothing.
        /// </summary>
        private IShape duplicatedShape;

        public DuplicateShapeAction(LayoutManager layoutManager, IShape shapeToDuplicate)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Duplicate_shape");
            this.shapeToDuplicate = shapeToDuplicate;
        }

        protected override void ExecuteCore()
        {
            // A shape that does not implement ICloneable is skipped silently: no copy, no redraw.
            if (this.shapeToDuplicate is System.ICloneable)
            {
                // The copy's bounds are computed straight after cloning, before the redraw that
                // shows it.
                duplicatedShape = (IShape)(shapeToDuplicate as System.ICloneable).Clone();
                (duplicatedShape as BaseShape).CalculateBounds();
                LayoutManager.ForceDraw();
            }
        }

        public override bool CanUnExecute()
        {
            return true;
        }

        protected override void UnExecuteCore()
        {
            if (duplicatedShape != null)
            {
                RemoveShape(duplicatedShape);
                LayoutManager.ForceDraw();
            }
        }

        /// <summary>
        /// Takes the shape out of the renderer's shape manager first, then deletes its stored data.
        /// A group recurses into each grouped item that is a shape before its group record is
        /// removed through GroupController. Any other shape has its entity deleted through
        /// ShapeController.
        /// </summary>
        private void RemoveShape(IShape shape)
        {
            LayoutManager.Renderer.ShapeManager.RemoveShape(shape);

            if (shape is ZENRITIX.CoreModules.Graphics.Shapes.Items.GroupShape)
            {
                foreach (IGroupable subShape in (shape as GroupShape).GroupedItems)
                {
                    if (subShape is IShape)
                        RemoveShape(subShape as IShape);
                }

                using (GroupController groupController = new GroupController())
                {
                    groupController.RemoveGroup((shape as GroupShape).Group);
                }
            }
            else
            {
                using (ShapeController shapeController = new ShapeController())
                {
                    // The entity is cast to the data-model Shape, so this branch expects every
                    // non-group shape to carry such an entity.
                    shapeController.RemoveShape((Shape)shape.Entity);
                }
            }
        }
    }
}
