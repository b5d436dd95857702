/*
 * Combines grouped shapes into one shape that is selected, moved, rotated, scaled and cloned as a
 * unit, with its bounds kept as the union of its members' bounds. Each transform is forwarded to
 * every member and then CalculateBounds recomputes the group's bounds, recursing into nested
 * groups first. When the Group entity names a primary entity, that member supplies the group's
 * properties and primary shape, and notifications are passed on to members. Clone copies the
 * entity, stores it through a GroupController, clones the cloneable members into a new group and
 * registers that group with the shape manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Graphics.Direct2D;
using ZENRITIX.CoreModules.Services.Properties;
using SharpDX;
using SharpDX.Direct2D1;
using Milabex.Core;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Shapes.Items {
    public class GroupShape : BaseShape, ISelectable, IGroupable, IMovable, IRotatable, IScalable, ICloneable {
        public const double GROUP_OUTLINE_WIDTH = 1.0;

        public Group Group { get; set; }

        /// <summary>
        /// Members may themselves be GroupShapes, which gives the nested trees that Contains,
        /// CalculateBounds and GetPrimaryShape walk.
        /// </summary>
        public List<IGroupable> GroupedItems { get; private set; }

        public GroupShape(Group group, LayoutManager layoutManager)
            : base(layoutManager) {

            GroupedItems = new List<IGroupable>();
            this.ObjectType = ObjectType.Group;
            this.Group = group;
            this.Entity = group;
        }

        public override void Draw(Direct2DSurface surface, double displayZoom, Matrix3x2 globalTransform, RenderLayer renderLayer, bool invert) {
            if (!this.LayoutManager.Settings.HideGroupOutlines) {
                // Only a group whose own GroupId is zero draws an outline, so groups nested inside
                // another group draw none.
                if (this.GroupId == 0) {
                    surface.PushTransform(globalTransform);

                    float width = (float)(1.0 / displayZoom);
                    // height is 1/(1/zoom), which equals displayZoom; at zoom 2, width is 0.5 and
                    // height is 2. The outline lines use height as their thickness.
                    float height = (float)(1.0 / width);

                    var brush = GetDefaultStrokeBrush(surface, invert);

                    var p1 = this.WorldBounds.TopLeft.ToVector2WithInvertedY();
                    var p2 = this.WorldBounds.TopRight.ToVector2WithInvertedY();
                    var p3 = this.WorldBounds.BottomLeft.ToVector2WithInvertedY();
                    var p4 = this.WorldBounds.BottomRight.ToVector2WithInvertedY();

                    // A dash-dot Direct2D stroke style is created on every draw and disposed once
                    // the four lines are drawn.
                    var style = new StrokeStyle(surface.D2DFactory, new StrokeStyleProperties {
                     DashStyle = DashStyle.DashDot
                    });

                    // Antialiasing is turned off for the four edges (top, right, left, bottom) and
                    // set back to true afterwards.
                    surface.Antialiased = false;
                    surface.DrawLine(p1, p2, brush, height, style);
                    surface.DrawLine(p2, p4, brush, height, style);
                    surface.DrawLine(p1, p3, brush, height, style);
                    surface.DrawLine(p3, p4, brush, height, style);
                    style.Dispose();
                    surface.Antialiased = true;

                    surface.PopTransform();
                }
            }
        }

        /// <summary>
        /// Depth-first search: true if any direct member is a T or any nested group contains one;
        /// an empty group gives false.
        /// </summary>
        public bool Contains<T>() {
            foreach (var item in GroupedItems) {
                if (item is T) {
                    return true;
                }

                if (item is GroupShape && ((GroupShape)item).Contains<T>()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Nested groups recompute their bounds first so that their WorldBounds are current before
        /// the union. Every member must implement ISelectable, or the cast in the foreach throws.
        /// The first member's bounds seed the union.
        /// </summary>
        public override void CalculateBounds() {
            var rect = Rect.Empty;
            foreach (ISelectable item in GroupedItems) {
                if (item is GroupShape) {
                    ((GroupShape)item).CalculateBounds();
                }

                if (rect == Rect.Empty) {
                    rect = item.WorldBounds;
                }
                else {
                    rect.Union(item.WorldBounds);
                }
            }

            // Bounds keeps only the size at the local origin, while WorldBounds holds the world
            // position; BoundsChanged is raised after both are set.
            this.Bounds= new Rect(rect.Size);
            this.WorldBounds = rect;

            this.RaiseBoundsChanged();
        }

        /// <summary>
        /// Each member must implement IMovable or the cast throws; after all members move, the
        /// bounds are recomputed.
        /// </summary>
        public override void Move(double dX, double dY) {
            foreach (var item in GroupedItems) {
                ((IMovable)item).Move(dX, dY);
            }

            this.CalculateBounds();
        }

        /// <summary>
        /// Every member turns about the same center, so the group rotates as a whole rather than
        /// each member turning in place.
        /// </summary>
        public void Rotate(double amount, Point center) {

            foreach (var item in GroupedItems) {
                ((IRotatable)item).Rotate(amount, center);
            }

            this.CalculateBounds();
        }

        /// <summary>
        /// Sets the same absolute rotation on each member, then recomputes the bounds.
        /// </summary>
        public void SetRotation(double rotation) {

            foreach (var item in GroupedItems) {
                ((IRotatable)item).SetRotation(rotation);
            }

            this.CalculateBounds();
        }

        public void ApplyScale(Point anchorPoint, double scaleX, double scaleY) {

            foreach (var item in GroupedItems) {
                ((IScalable)item).ApplyScale(anchorPoint, scaleX, scaleY);
            }

            this.CalculateBounds();
        }

        /// <summary>
        /// The primary member matches on both ObjectType (as int) and Id. A match that lacks
        /// IHasProperties is skipped and the search goes on. A nested GroupShape that matches
        /// returns its own GetProperties, without descending further. GroupProperties is the
        /// fallback.
        /// </summary>
        public override object GetProperties() {
            var group = this.Entity as Group;
            if (group != null) {
                if (group.PrimaryEntityId != 0) {
                    foreach (var g in GroupedItems) {
                        var shape = g as ZENRITIX.Data.Model.IShape;
                        if (shape != null) {
                            if (shape.Entity != null) {
                                if ((int)shape.Entity.ObjectType == group.PrimaryEntityType) {
                                    if (shape.Entity.Id == group.PrimaryEntityId) {

                                        var good = shape as Milabex.WPF.Core.IHasProperties;
                                        if (good != null) {
                                            return good.GetProperties();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return new GroupProperties(this, LayoutManager);
        }

        /// <summary>
        /// Matches the same way as GetProperties but descends into a matching nested group; it
        /// returns null when no primary id is set, when nothing matches, or when the nested group
        /// itself finds none.
        /// </summary>
        public object GetPrimaryShape() {
            var group = this.Entity as Group;
            if (group != null) {
                if (group.PrimaryEntityId != 0) {
                    foreach (var g in GroupedItems) {
                        var shape = g as ZENRITIX.Data.Model.IShape;
                        if (shape != null) {
                            if (shape.Entity != null) {
                                if ((int)shape.Entity.ObjectType == group.PrimaryEntityType) {
                                    if (shape.Entity.Id == group.PrimaryEntityId) {
                                        if (shape is GroupShape) {
                                            return ((GroupShape)shape).GetPrimaryShape();
                                        }
                                        else {
                                            return shape;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// With no primary entity id set, nothing is forwarded; otherwise every member that is an
        /// IShape is notified, not only the primary one.
        /// </summary>
        public override void NotifyMove() {
            var group = this.Entity as Group;
            if (group != null) {
                if (group.PrimaryEntityId != 0) {
                    foreach (var g in GroupedItems) {
                        var shape = g as ZENRITIX.Data.Model.IShape;
                        if (shape != null) {
                            shape.NotifyMove();
                        }
                    }
                }
            }
        }
        public override void NotifyRotate() {
            var group = this.Entity as Group;
            if (group != null) {
                if (group.PrimaryEntityId != 0) {
                    foreach (var g in GroupedItems) {
                        var shape = g as ZENRITIX.Data.Model.IRotatable;
                        if (shape != null) {
                            shape.NotifyRotate();
                        }
                    }
                }
            }
        }

        public override void NotifyScale() {
            var group = this.Entity as Group;
            if (group != null) {
                if (group.PrimaryEntityId != 0) {
                    foreach (var g in GroupedItems) {
                        var shape = g as ZENRITIX.Data.Model.IScalable;
                        if (shape != null) {
                            shape.NotifyScale();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only if every member is IScalable and allows scaling; an empty group gives true.
        /// </summary>
        public bool AllowScale() {
            foreach (var item in GroupedItems) {
                if (!(item is IScalable)||!(item as IScalable).AllowScale()) {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// True only if every member is IRotatable and allows rotation; an empty group gives true.
        /// </summary>
        public bool AllowRotate() {
            foreach (var item in GroupedItems) {
                if (!(item is IRotatable)||!(item as IRotatable).AllowRotate()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A hit on any member counts as a hit on the group; every member must implement
        /// ISelectable, or the cast throws.
        /// </summary>
        public override bool InActualBounds(Point worldPosition, double displayZoom) {
            foreach (var item in GroupedItems) {
                    if(((ISelectable)item).InActualBounds(worldPosition, displayZoom)) {
                    return true;
                }
            }
            return false;
        }

        public override string ToString() {
            return this.Group.Name;
        }

        /// <summary>
        /// An empty group returns null. Otherwise the entity must be ICloneable. Members receive
        /// group.Id as read after AddGroup. Members that are not ICloneable are left out of the
        /// copy.
        /// </summary>
        public object Clone() {
            Group group;
            GroupShape target;

            if (GroupedItems.Count > 0) {
                var entity = this.Entity;
                group = ((ICloneable)entity).Clone() as Group;

                
                using (var groupController = new ZENRITIX.Data.Controllers.GroupController()) {
                    groupController.AddGroup(group);

                    target = new GroupShape(group, this.LayoutManager);

                    foreach (var item in GroupedItems) {
                        if (item is ICloneable) {
                            var other = (item is ICloneable) ? (item as ICloneable).Clone() : item;
                            (other as IGroupable).GroupId = group.Id;
                            target.GroupedItems.Add(other as IGroupable);
                        }
                    }

                    // Only a clone with members is built, measured and registered with the shape
                    // manager; otherwise its group record is removed, but the empty target is
                    // still returned.
                    if (target.GroupedItems.Count > 0) {
                        target.Build();
                        target.CalculateBounds();
                        LayoutManager.Renderer.ShapeManager.AddGroup(target);
                    }
                    else {
                        // remove the group from db as nothing was cloned
                        groupController.RemoveGroup(group);
                    }
                }
            }
            else {
                return null;
            }
            return target;
        }
    }
}
