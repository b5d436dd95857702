/*
 * Shows an annular plate's details and layout values in a property grid, grouped by Category and
 * labelled by DisplayName. The detail values are read-only and come straight from plateInfo.
 * Position and rotation are also read from plateInfo, but a write becomes a move or rotate action
 * run through LayoutManager.ActionManager, not a direct assignment. A write acts on the plate's
 * group, or on that group's parent group when there is one, so editing one plate moves or turns
 * that whole group.
 */
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Data.EF;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using System;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class AnnularPlateProperties : PlateProperties
    {
        /// <summary>
        /// The drawn shape for this plate. It supplies the rotation centre, and for PositionX it
        /// also supplies the group id.
        /// </summary>
        private AnnularPlateShape shape;

        public AnnularPlateProperties( AnnularPlateShape shape, PlateInfo plateInfo, LayoutManager layoutManager )
            :base ( plateInfo, layoutManager )
        {
            this.shape = shape;
        }

        [Category("Plate Detail")]
        [DisplayName("Plate Number")]
        public int PlateNumber
        {
            get
            {
                return plateInfo.AnnularPlateNumber;
            }            
        }

        [Category( "Plate Detail" )]
        [DisplayName( "Annular Length" )]
        public double AnnularLength
        {
            get
            {
                return plateInfo.AnnularPlateAnnularLength;
            }
        }

        [Category( "Plate Detail" )]
        [DisplayName( "Base Length" )]
        public double BaseLength
        {
            get
            {
                return plateInfo.AnnularPlateBaseLength;
            }
        }

        /// <summary>
        /// Width and Height map to AnnularPlateWidth and AnnularPlateLength, not to the annular or
        /// base lengths above.
        /// </summary>
        [Category( "Plate Detail" )]
        [DisplayName( "Width" )]
        public double SizeX
        {
            get
            {
                return plateInfo.AnnularPlateWidth;
            }
        }

        [Category( "Plate Detail" )]
        [DisplayName( "Height" )]
        public double SizeY
        {
            get
            {
                return plateInfo.AnnularPlateLength;
            }
        }

        [Category( "Layout" )]
        [DisplayName( "PositionX" )]
        public double PositionX
        {
            get
            {
                return Math.Round( plateInfo.PositionX );
            }
            set
            {
                // The offset is measured from the rounded value the getter shows, not from the
                // stored position. A stored 10.4 shows as 10, so entering 15 gives moveX 5, not
                // 4.6.
                double moveX = value - PositionX;

                // Group membership is read from the shape's GroupId, and both null and 0 mean no
                // group. A grouped plate moves its group, or that group's parent group when
                // GetGroup finds one.
                if ( shape.GroupId != null && shape.GroupId != 0 )
                {
                    var group = LayoutManager.Renderer.ShapeManager.GetGroup( ( int )shape.GroupId );
                    GroupShape parentGroup = null;

                    if ( group.GroupId != null )
                        parentGroup = LayoutManager.Renderer.ShapeManager.GetGroup( ( int )group.GroupId );

                    if ( parentGroup != null )
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( parentGroup );
                        // CalculateBounds runs first so that WorldBounds has a value to pass to
                        // the move action.
                        selection.CalculateBounds();

                        LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.MoveSelectionAction( LayoutManager, selection, selection.WorldBounds.Value, moveX, 0 ), true );
                    }
                    else
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( group );
                        selection.CalculateBounds();

                        LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.MoveSelectionAction( LayoutManager, selection, selection.WorldBounds.Value, moveX, 0 ), true );
                    }
                }
                else
                {
                    // A plate with no group moves alone; its selection holds just this shape.
                    var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( shape );
                    selection.CalculateBounds();
                    LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.MoveSelectionAction( LayoutManager, selection, selection.WorldBounds.Value, moveX, 0 ), true );
                }
            }
        }

        [Category( "Layout" )]
        [DisplayName( "PositionY" )]
        public double PositionY
        {
            get
            {
                return Math.Round( plateInfo.PositionY );
            }
            set
            {
                // Uses the same scheme as PositionX, but the group is read from plateInfo.GroupId
                // instead of the shape, and the offset is applied on Y only.
                double moveY = value - PositionY;

                if ( plateInfo.GroupId != null && plateInfo.GroupId != 0 )
                {
                    var group = LayoutManager.Renderer.ShapeManager.GetGroup( ( int )plateInfo.GroupId );
                    GroupShape parentGroup = null;

                    if ( group.GroupId != null )
                        parentGroup = LayoutManager.Renderer.ShapeManager.GetGroup( ( int )group.GroupId );

                    if ( parentGroup != null )
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( parentGroup );
                        selection.CalculateBounds();

                        LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.MoveSelectionAction( LayoutManager, selection, selection.WorldBounds.Value, 0, moveY ), true );
                    }
                    else
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( group );
                        selection.CalculateBounds();

                        LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.MoveSelectionAction( LayoutManager, selection, selection.WorldBounds.Value, 0, moveY ), true );
                    }
                }
                else
                {
                    var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( shape );
                    selection.CalculateBounds();

                    LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.MoveSelectionAction( LayoutManager, selection, selection.WorldBounds.Value, 0, moveY ), true );
                }
            }
        }

        [Category( "Layout" )]
        [DisplayName( "Rotation" )]
        public double Rotation
        {
            get
            {
                // The stored rotation is in radians. It is converted to degrees, wrapped into 0 to
                // 360, and rounded to one decimal place. For example, -π/2 gives -90; % 360 keeps
                // -90, and adding 360 gives 270.
                float number = SharpDX.MathUtil.RadiansToDegrees( Convert.ToSingle( plateInfo.Rotation ) ) % 360;
                if ( number < 0 )
                    number += 360;

                return Math.Round(number,1);
            }
            set
            {
                // Turns the absolute angle that was entered into a relative one: the value is
                // wrapped by % 360, converted to radians, and the current radians are subtracted.
                // From a stored -π/2 (shown as 270), entering 0 gives 0 - (-π/2) = +π/2, a quarter
                // turn. A negative entry keeps its sign under %, so -90 targets -π/2.
                float rotation = ( SharpDX.MathUtil.DegreesToRadians( ( ( float )value % 360 ) ) - Convert.ToSingle( plateInfo.Rotation ) );
                // The pivot is the centre of this plate shape's own bounds, taken before any
                // action runs. It is used even when a whole group is rotated.
                var center = shape.WorldBounds.GetCenter();

                if ( plateInfo.GroupId != null && plateInfo.GroupId != 0 )
                {
                    var group = LayoutManager.Renderer.ShapeManager.GetGroup( ( int )plateInfo.GroupId );
                    GroupShape parentGroup = null;

                    if ( group.GroupId != null )
                        parentGroup = LayoutManager.Renderer.ShapeManager.GetGroup( ( int )group.GroupId );

                    if ( parentGroup != null )
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( parentGroup );
                        selection.CalculateBounds();

                        LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.AddSelectionRotationAction( LayoutManager, selection, rotation, center ), true );
                    }
                    else
                    {
                        var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( group );

                        LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.AddSelectionRotationAction( LayoutManager, selection, rotation, center ), true );
                    }
                }
                else
                {
                    var selection = new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Selection( shape );

                    LayoutManager.ActionManager.Execute( new ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions.AddSelectionRotationAction( LayoutManager, selection, rotation, center ), true );
                }
            }
        }
    }
}
