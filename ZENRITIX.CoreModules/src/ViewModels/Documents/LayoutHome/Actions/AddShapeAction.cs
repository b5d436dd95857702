/*
 * Adds a shape to the layout renderer and, when the shape carries a data entity, stores that
 * entity through a ShapeController method chosen by object type; undo reverses both steps. Execute
 * switches on the shape's ObjectType, while UnExecute switches on the entity's ObjectType.
 * Depending on user configuration, some added types also open a viewer through the action manager.
 * After undo the shape is also dropped from the selection and the renderer's DesignShape is
 * cleared.
 */
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    using ZENRITIX.CoreModules.Graphics.Shapes;
    using ZENRITIX.Data.Model;
    using System.Collections.Generic;
    using ZENRITIX.Data.Controllers;
    using Milabex.WPF.Localization;
    using ZENRITIX.CoreModules.Graphics.Shapes.Items;
    using Milabex.WPF.Core.UndoRedo;
    using Milabex.WPF.Services;
    using ZENRITIX.Core.Services;

    public class AddShapeAction : LayoutAction
    {
        private BaseShape shape;

        public AddShapeAction(LayoutManager layoutManager, BaseShape shape)
            : base(layoutManager)
        {
            this.shape = shape;

            this.Name = TranslationManager.Instance.Translate("Add_shape");
        }

        #region LayoutAction Members.

        protected override void ExecuteCore()
        {
            // The shape goes into the renderer whether or not it has an entity; only the database
            // write below depends on Entity.
            this.LayoutManager.Renderer.AddShape(shape, false);

            if (shape.Entity != null)
            {
                using (var controller = new ShapeController())
                {
                    // Object types with no case here are drawn, but nothing is written for them.
                    switch (shape.ObjectType)
                    {
                        // RevisionCloud and Unknown both store the entity through AddShape as a
                        // plain Shape.
                        case ObjectType.RevisionCloud:
                        {
                            controller.AddShape((Data.EF.Shape)shape.Entity);
                            break;
                        }

                    case ObjectType.Measurement:
                    {
                        controller.AddMeasurement((Data.EF.Measurement)shape.Entity);
                        break;
                    }

                    case ObjectType.Area:
                    {
                        controller.AddArea((Data.EF.Area)shape.Entity);
                        break;
                    }

                    case ObjectType.WeldToeMarker:
                    case ObjectType.Marker:
                    {
                        controller.AddMarker((Data.EF.Marker)shape.Entity);

                        // With param_AutoOpenAScans on, a WeldToeMarker also opens an A-scan view
                        // through the action manager. A plain Marker is stored but opens nothing.
                        if (ServiceManager.GetService<IConfigurationCache>().GetParameterValue<bool>(Data.Controllers.UserContext.ActiveUser, "param_AutoOpenAScans"))
                        {
                            if (shape.ObjectType == ObjectType.WeldToeMarker)
                            {
                                this.LayoutManager.ActionManager.Execute(new ViewAScanAction(this.LayoutManager, (PinShape)shape), false);
                            }
                        }
                        break;
                    }

                    case ObjectType.BScan:
                    {
                        controller.AddBScan((Data.EF.BScan)shape.Entity);

                        // With param_AutoOpenSections on, a new BScan shape immediately opens its
                        // section view through the action manager.
                        if (ServiceManager.GetService<IConfigurationCache>().GetParameterValue<bool>(Data.Controllers.UserContext.ActiveUser, "param_AutoOpenSections"))
                        {
                            this.LayoutManager.ActionManager.Execute(new ViewSectionAction(this.LayoutManager, (SectionShape)shape), false);
                        }
                        break;
                    }

                    case ObjectType.Modification:
                    {
                        controller.AddModification((Data.EF.Modification)shape.Entity);
                        break;
                    }

                    case ObjectType.Unknown:
                    {
                            controller.AddShape((Data.EF.Shape)shape.Entity);
                        break;
                    }
                    }
                }
            }


            this.LayoutManager.ForceDraw();
        }

        protected override void UnExecuteCore()
        {
            // The shape leaves the renderer even when it has no entity.
            this.LayoutManager.Renderer.RemoveShape(shape);

            if (shape.Entity != null)
            {
                using (var controller = new ShapeController())
                {
                    switch (shape.Entity.ObjectType)
                    {
                        case ObjectType.BScan:
                        {
                            controller.RemoveBScan((Data.EF.BScan)shape.Entity);
                            break;
                        }

                        case ObjectType.Area:
                        {
                            controller.RemoveArea((Data.EF.Area)shape.Entity);
                            break;
                        }

                        case ObjectType.Marker:
                        {
                            controller.RemoveMarker((Data.EF.Marker)shape.Entity);
                            break;
                        }

                        case ObjectType.Measurement:
                        {
                            controller.RemoveMeasurement((Data.EF.Measurement)shape.Entity);
                            break;
                        }
                        // Every type without its own case here, including RevisionCloud,
                        // WeldToeMarker, Modification and Unknown, is removed through RemoveShape,
                        // with the entity cast to Shape.
                        default:
                        {
                            controller.RemoveShape((Data.EF.Shape)shape.Entity);
                            break;
                        }
                    }
                }
            }


            // Shapes that are not ISelectable skip this step.
            if (shape is ISelectable)
            {
                this.LayoutManager.Selection.Remove((ISelectable)shape);
            }

            // DesignShape is cleared on every undo, whatever shape it held.
            this.LayoutManager.Renderer.DesignShape = null;

            this.LayoutManager.ForceDraw();
        }

        #endregion LayoutAction Members.
    }
}
