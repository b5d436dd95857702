/*
 * Exposes a rectangular plate in the property grid. Number, row and size are read-only values
 * taken from the plate info. Position and rotation edits are turned into deltas and run as move or
 * rotate actions through the layout's ActionManager. When the plate belongs to a group, the action
 * moves the group instead, or that group's own parent group if it has one, so grouped plates never
 * move alone.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using SharpDX;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using System;
using System.ComponentModel;
using System.Windows;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class RectangularPlateProperties : PlateProperties
    {
        /// <summary>
        /// The drawn shape for the plate. It supplies the group id for X moves and the world bounds
        /// used as the rotation centre.
        /// </summary>
        private RectangularPlateShape shape;

        public RectangularPlateProperties(RectangularPlateShape shape, PlateInfo plateInfo, LayoutManager layoutManager) : base(plateInfo, layoutManager)
        {
            this.shape = shape;
        }

        void PlateInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        [Category("Plate Detail")]
        [DisplayName("Plate Number")]
        public int PlateNumber
        {
            get
            {
                // Read straight from the plate info on every call, so no cached value can go
                // stale.
                return plateInfo.RectangularPlateNum;              
            }
        }

        [Category("Plate Detail")]
        [DisplayName("Plate Row")]
        public int PlateRow
        {
            get
            {
                return plateInfo.RectangularPlateRow;
            }
        }

        [Category("Plate Detail")]
        [DisplayName("Width")]
        public double SizeX
        {
            get
            {
                return plateInfo.RectangularPlateSizeX;
            }
        }

        [Category("Plate Detail")]
        [DisplayName("Height")]
        public double SizeY
        {
            get
            {
                return plateInfo.RectangularPlateSizeY;
            }
        }



        [Category("Layout")]
        [DisplayName("PositionX")]
        public double PositionX
        {
            get
            {
                // Shown rounded to a whole unit, and the setter measures its delta from this
                // rounded value.
                return Math.Round(plateInfo.PositionX);
            }
            set
            {
                // The delta is computed from the rounded position. For example, with a plate at
                // 10.4 (shown as 10) and a new value of 15, x is 5 and the plate ends at 15.4.
                var x = value - PositionX;

                // A group id of null or 0 means the plate is ungrouped. Otherwise the group or its
                // parent group is selected, so the whole group moves by the delta.
                if (shape.GroupId != null && shape.GroupId != 0)
                {
                    var group = LayoutManager.Renderer.ShapeManager.GetGroup((int)shape.GroupId);

                    GroupShape parentGroup = null;
                    // Only two levels are climbed. A group nested deeper still moves only with its
                    // immediate parent group.
                    if (group.GroupId != null)
                    {
                        parentGroup = LayoutManager.Renderer.ShapeManager.GetGroup((int)group.GroupId);
                    }

                    if (parentGroup != null)
                    {

                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(parentGroup);
                        // WorldBounds is filled by CalculateBounds, so it must be called before
                        // the bounds are passed to the action.
                        selection.CalculateBounds();
                        // The move goes through the ActionManager as a MoveSelectionAction with no
                        // vertical offset; the plate info is not written here.
                        LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, (Rect)selection.WorldBounds, x, 0));
                    }

                    else
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(group);
                        selection.CalculateBounds();
                        LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, (Rect)selection.WorldBounds, x, 0));
                    }
                }

                else
                {
                    var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(shape);
                    selection.CalculateBounds();
                    LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, (Rect)selection.WorldBounds, x, 0));
                }
            }
        }

        [Category("Layout")]
        [DisplayName("PositionY")]
        public double PositionY
        {
            get
            {
                return Math.Round(plateInfo.PositionY);
            }

            set
            {
                // Same rounded-delta approach as PositionX, applied on the vertical axis. Here
                // group membership is read from the plate info rather than the shape.
                var y = value - PositionY;

                if (plateInfo.GroupId != null && plateInfo.GroupId != 0)
                {
                    var group = LayoutManager.Renderer.ShapeManager.GetGroup((int)plateInfo.GroupId);

                    GroupShape parentGroup = null;
                    if (group.GroupId != null)
                    {
                        parentGroup = LayoutManager.Renderer.ShapeManager.GetGroup((int)group.GroupId);
                    }

                    if (parentGroup != null)
                    {

                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(parentGroup);
                        selection.CalculateBounds();
                        // Horizontal offset is 0, so only the vertical position changes.
                        LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, (Rect)selection.WorldBounds, 0, y));
                    }

                    else
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(group);
                        selection.CalculateBounds();
                        LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, (Rect)selection.WorldBounds, 0, y));
                    }
                }

                else
                {
                    var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(shape);
                    selection.CalculateBounds();
                    LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, (Rect)selection.WorldBounds, 0, y));
                }
            }
        }

        [Category("Layout")]
        [DisplayName("Rotation")]
        public double Rotation
        {
            get
            {
                // The stored rotation is in radians. The remainder keeps the sign of its input, so
                // negative angles are wrapped. For example, -90° becomes 270°. The result is
                // rounded to one decimal place.
                float angle = MathUtil.RadiansToDegrees((float)plateInfo.Rotation) % 360f;
                if (angle < 0.0)
                    angle += 360f;
                return Math.Round(angle,1);
            }

            set
            {
                // Yields the change in radians, not an absolute angle. The input is first wrapped
                // to below 360, so 450 acts as 90. For example, a plate at 90° set to 180 gives a
                // rotation of π/2.
                var rotation = MathUtil.DegreesToRadians((float)value % 360f) - (float)plateInfo.Rotation;
                // The centre is taken from this plate's own bounds before any action runs, so a
                // group rotates about this plate's centre, not its own.
                var center = shape.WorldBounds.GetCenter();


                if (plateInfo.GroupId != null && plateInfo.GroupId != 0)
                {
                    var group = LayoutManager.Renderer.ShapeManager.GetGroup((int)plateInfo.GroupId);

                    GroupShape parentGroup = null;
                    if (group.GroupId != null)
                    {
                        parentGroup = LayoutManager.Renderer.ShapeManager.GetGroup((int)group.GroupId);
                    }

                    if (parentGroup != null)
                    {

                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(parentGroup);
                        selection.CalculateBounds();
                        // AddSelectionRotationAction is given the delta and the fixed centre, and
                        // the whole parent group is turned about that point.
                        LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager, selection, rotation, center));
                    }

                    else
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(group);
                        selection.CalculateBounds();
                        LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager, selection, rotation, center));
                    }
                }

                else
                {
                    var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection(shape);
                    selection.CalculateBounds();
                    LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager, selection, rotation, center));
                }
            }
        }
    }
}
