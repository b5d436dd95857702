/*
 * Tracks the selected layout items and keeps a derived state: a union bounding rectangle and flags
 * saying whether rotate and scale handles apply. Add and Remove flip each item's IsSelected,
 * attach or detach a handler for its BoundsChanged, and recompute CanRotate and CanScale. They
 * recompute bounds when events are enabled, and every bounds recomputation publishes
 * SelectionBoundsChangedEvent through the event aggregator. Clear and Clone turn events off while
 * they work, so bounds are computed once at the end. Draw renders the bounds as a dashed rectangle
 * with round rotate and scale handles.
 */
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Core.Events;
using ZENRITIX.Data.Model;
using SharpDX.Direct2D1;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    public class Selection : IEnumerable<ISelectable>
    {
        /// <summary>
        /// Handle radii and offsets are in screen units; Draw divides them by its stroke width.
        /// </summary>
        public const float ROTATE_HANDLE_RADIUS = 5;
        public const float ROTATE_HANDLE_OFFSET = 8;
        public const float SCALE_HANDLE_RADIUS = 5;
        public const float SCALE_HANDLE_OFFSET = 8;


        private List<ISelectable> selectedItems = new List<ISelectable>();
        /// <summary>
        /// When false, Add, Remove and item bounds changes skip CalculateBounds, so no bounds event
        /// is published until bounds are recomputed explicitly.
        /// </summary>
        private bool eventsEnabled = true;
        private double displayZoom = 1.0;

        /// <summary>
        /// Created on the first Draw from that surface's factory and reused on later calls.
        /// </summary>
        private StrokeStyle dashStyle = null;
        public Rect? WorldBounds { get; private set; }

        public bool CanRotate { get; private set; }
        public bool CanScale { get; private set; }

        public ISelectable this[int index] { get { return selectedItems[index]; } }

        /// <summary>
        /// Scratch list for Clear, so items can be removed without changing selectedItems while it
        /// is being enumerated.
        /// </summary>
        private List<ISelectable> toRemove = new List<ISelectable>();

        public Selection()
        {
            selectedItems = new List<ISelectable>();
        }

        public Selection(ISelectable target)
        {
            selectedItems = new List<ISelectable>();
            selectedItems.Add(target);
        }

        public IEnumerable<ISelectable> SelectedItems { get { return selectedItems; } }

        public double DisplayZoom { get { return displayZoom; } set { displayZoom = value; } }


        /// <summary>
        /// Returns true as soon as an item is of type T, or is a GroupShape whose own
        /// Contains&lt;T&gt; reports a match.
        /// </summary>
        public bool Contains<T>()
        {
            foreach (ISelectable obj in selectedItems)
            {
                if (obj is T)
                {
                    return true;
                }

                if (obj is GroupShape)
                {
                    GroupShape group = (obj as GroupShape);
                    if (group.Contains<T>())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Needs at least two items, all of them IGroupable. An empty or single selection returns
        /// false, and so does one non-groupable item among many.
        /// </summary>
        public bool IsGroupable()
        {
            if (selectedItems.Count > 1)
            {
                foreach (var shape in SelectedItems)
                {
                    if (!(shape is IGroupable))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public Selection Clone()
        {
            Selection s = new Selection();
            s.eventsEnabled = false;
            // A clone keeps its events off, so it does not listen to its items' bounds (Add would).
            foreach (ISelectable selectable in selectedItems)
            {
                selectable.IsSelected = true;
                s.selectedItems.Add(selectable);
                s.UpdateState();
            }
            s.CalculateBounds();
            return s;
        }

        /// <summary>
        /// Copying first is required because Remove deletes from selectedItems, and removing from a
        /// List during foreach over it throws. With events off, each Remove skips CalculateBounds,
        /// so bounds are recomputed and published once at the end. Events are left enabled
        /// afterwards, even if DisableEvents was called before.
        /// </summary>
        public void Clear()
        {
            toRemove.Clear();
            eventsEnabled = false;
            foreach (ISelectable obj in selectedItems)
            {
                toRemove.Add(obj);
            }

            foreach (ISelectable obj in toRemove)
            {
                Remove(obj);
            }

            UpdateState();

            eventsEnabled = true;
            CalculateBounds();
        }

        public void Add(ISelectable obj)
        {
            obj.IsSelected = true;
            selectedItems.Add(obj);
            // UpdateState runs before the bounds, so CanRotate and CanScale are current when the
            // bounds event carrying this selection is published.
            UpdateState();

            obj.BoundsChanged += ItemBoundsChanged;
            if (eventsEnabled)
            {
                CalculateBounds();
            }
        }

        public void DisableEvents()
        {
            eventsEnabled = false;
        }

        public void EnableEvents()
        {
            eventsEnabled = true;
        }

        /// <summary>
        /// A bounds change on any selected item recomputes the union, unless events are disabled.
        /// </summary>
        private void ItemBoundsChanged(object sender, EventArgs e)
        {
            if (eventsEnabled)
            {
                CalculateBounds();
            }
        }

        public void Remove(ISelectable obj)
        {
            obj.IsSelected = false;
            // Detaching the handler stops a deselected item from triggering bounds recalculation
            // on this selection later.
            obj.BoundsChanged -= ItemBoundsChanged;
            selectedItems.Remove(obj);
            UpdateState();

            if (eventsEnabled)
            {
                CalculateBounds();
            }
            UpdateState();
        }


        /// <summary>
        /// Starts from null and unions each item's WorldBounds, so an empty selection leaves
        /// WorldBounds null and Draw does nothing. Example: items at (0,0,10,10) and (20,5,10,10)
        /// give (0,0,30,15). The event is published on every call, including for an empty
        /// selection.
        /// </summary>
        public void CalculateBounds()
        {
            WorldBounds = null;
            foreach (ISelectable sel in selectedItems)
            {
                if (!WorldBounds.HasValue)
                {
                    WorldBounds = sel.WorldBounds;

                }
                else
                {
                    WorldBounds = Rect.Union(WorldBounds.Value, sel.WorldBounds);
                }
            }
            ServiceManager.GetService<IEventAggregator>().GetEvent<SelectionBoundsChangedEvent>().Publish(new SelectionEventArgs(this));
        }

        /// <summary>
        /// Both flags start true and any item can clear them. An empty selection clears CanRotate
        /// but leaves CanScale true. Rotation needs every item to be IRotatable, and a GroupShape
        /// must also allow it. Scaling needs every item to be IScalable with AllowScale returning
        /// true.
        /// </summary>
        private void UpdateState()
        {
            CanRotate = true;
            CanScale = true;

            if (selectedItems.Count == 0)
            {
                CanRotate = false;
            }
            else
            {
                foreach (ISelectable selectable in selectedItems)
                {
                    var group = selectable as GroupShape;
                    if (!(selectable is IRotatable))
                    {
                        CanRotate = false;
                    }
                    else if (group != null)
                    {
                        if (!group.AllowRotate())
                        {
                            CanRotate = false;
                        }

                    }

                    if (!(selectable is IScalable))
                    {
                        CanScale = false;
                    }
                    else if (!(selectable as IScalable).AllowScale())
                    {
                        CanScale = false;
                    }

                }
            }

        }

        public int Count
        {
            get
            {
                return selectedItems.Count;
            }
        }

        public void Draw(Direct2DSurface surface, double displayZoom, bool invert)
        {
            if (!WorldBounds.HasValue) return;
            if (!WorldBounds.HasValue) return;
            // strokeWidth is 1/displayZoom. At zoom 2 it is 0.5, so the rectangle width 2/0.5 is 4
            // and a handle radius 5/0.5 is 10.
            float strokeWidth = (float)(1 / displayZoom);

            if (dashStyle == null)
            {
                dashStyle = new StrokeStyle(surface.D2DFactory,
                    new StrokeStyleProperties()
                    {
                        DashStyle = DashStyle.Dash,
                    }
                    );
            }
            // Antialiasing is off for the dashed rectangle and turned back on for the round
            // handles.
            surface.Antialiased = false;
            Rect drawBounds = WorldBounds.Value;
            // Flips the rectangle vertically. With Y 10 and Height 5 it is drawn from -15 to -10.
            drawBounds.Y = -(drawBounds.Y + drawBounds.Height);


            SharpDX.Direct2D1.Brush drawBrush;

            // invert selects a black brush instead of white for the outline and both handles.
            if (invert)
            {
                drawBrush = surface.GetBrush(SharpDX.Color.Black);
                var invertBrush = surface.GetBrush(SharpDX.Color.White);
            }
            else
            {
                drawBrush = surface.GetBrush(SharpDX.Color.White);
                var invertBrush = surface.GetBrush(SharpDX.Color.Black);
            }

            surface.DrawRectangle(drawBounds.ToRectangleF(), drawBrush, 2.0f / strokeWidth, dashStyle);
            surface.Antialiased = true;

            if (CanRotate)
            {
                const float radius = ROTATE_HANDLE_RADIUS;
                const float offset = ROTATE_HANDLE_OFFSET;

                // The rotate handle sits beyond the bottom-left corner of the bounds, moved by
                // offset/strokeWidth on both axes.
                SharpDX.Vector2 center = WorldBounds.Value.BottomLeft.ToVector2WithInvertedY();
                center -= new SharpDX.Vector2(offset / strokeWidth, offset / strokeWidth);


                Ellipse rotateShape = new Ellipse(center, radius / strokeWidth, radius / strokeWidth);
                surface.FillEllipse(rotateShape, drawBrush);
            }

            if (CanScale)
            {
                const float radius = SCALE_HANDLE_RADIUS;
                const float offset = SCALE_HANDLE_OFFSET;

                // The scale handle sits beyond the top-right corner, moved the opposite way by the
                // same amount.
                SharpDX.Vector2 center = WorldBounds.Value.TopRight.ToVector2WithInvertedY();
                center += new SharpDX.Vector2(offset / strokeWidth, offset / strokeWidth);

                Ellipse scaleShape = new Ellipse(center, radius / strokeWidth, radius / strokeWidth);
                surface.FillEllipse(scaleShape, drawBrush);
            }
        }


        public IEnumerator<ISelectable> GetEnumerator()
        {
            return selectedItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return selectedItems.GetEnumerator();
        }

        /// <summary>
        /// Returns true if the contents in the supplied Object parameter matches the contents of the virtual selection
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var other = obj as Selection;
            if (other != null)
            {
                // Needs the same count and each item of this selection found in the other, in any
                // order. A null or non-Selection argument returns false.
                if (selectedItems.Count != other.Count)
                {
                    return false;
                }
                else
                {
                    foreach (var item in SelectedItems)
                    {
                        if (!other.SelectedItems.Contains(item))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
