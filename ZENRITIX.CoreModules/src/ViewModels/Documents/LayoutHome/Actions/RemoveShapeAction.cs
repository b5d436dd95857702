/*
 * Deletes one shape and can undo it. ExecuteCore takes the shape off the renderer and, if it has
 * an entity, deletes that entity as a Shape record through a short-lived ShapeController.
 * UnExecuteCore adds the same shape object and entity back the same way. Both redraw afterwards.
 */
using System.Windows.Controls;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    /// <summary>
    /// Defines the delete action for the layout document.
    /// </summary>
    public class RemoveShapeAction : LayoutAction
    {
        /// <summary>
        /// The caller's shape object is kept as it is, so undo re-adds the very instance that was
        /// removed.
        /// </summary>
        private BaseShape shape;

        public RemoveShapeAction(LayoutManager layoutManager, BaseShape shape)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate
        ("Remove_shape");
            this.shape = shape;
        }

        protected override void ExecuteCore()
        {
            LayoutManager.Renderer.RemoveShape(shape);
            if (shape.Entity != null)
            {
                using (ShapeController shapeController = new ShapeController())
                {
                    shapeController.RemoveShape(shape.Entity as Shape);
                }
            }
            LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            LayoutManager.Renderer.AddShape(shape, false);
            if (shape.Entity != null)
            {
                using (ShapeController shapeController = new ShapeController())
                {
                    // The entity goes back exactly as it was, with no reset of its Id.
                    shapeController.AddShape(shape.Entity as Shape);
                }
            }
            LayoutManager.ForceDraw();
        }
    }
}
