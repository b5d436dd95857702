/*
 * Base class for layout actions. It holds the LayoutManager and helpers that subclasses call
 * around a transform. The move, scale and rotate helpers act on each selected item that implements
 * the matching interface and then call its notify method; items without that interface are
 * skipped. Afterwards, RecalculateShapeContent refreshes the affected content, and
 * NotifySelectionModified publishes a SelectionModifiedEvent through the event aggregator.
 */
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;
using ZENRITIX.Core.Events;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZENRITIX.Data.Controllers;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public abstract class LayoutAction: BaseAction
    {
        protected LayoutManager LayoutManager { get; private set; }

        public LayoutAction(LayoutManager layoutManager)
        {
            this.LayoutManager = layoutManager;
        }

        /// <summary>
        /// Recalculates the groups in ascending GroupId order, whatever order the caller passes
        /// them in.
        /// </summary>
        protected void RecalculateGroupBounds(IEnumerable<GroupShape> groups)
        {
            foreach (GroupShape groupShape in groups.OrderBy(g => g.GroupId))
                groupShape.CalculateBounds();
        }

        /// <summary>
        /// Refreshes the content window of any item with content, then recurses into the members of
        /// a group. A grouped item that is not ISelectable arrives as null, fails both type checks
        /// and is ignored.
        /// </summary>
        private void RefreshContent(ISelectable selectable)
        {

            if (selectable is IHasContent)
            {
                (selectable as IHasContent).RefreshContentWindow();
            }

            if (selectable is GroupShape)
            {
                foreach (IGroupable item in (selectable as GroupShape).GroupedItems)
                {
                    RefreshContent(item as ISelectable);
                }
            }
        }

        protected void RecalculateShapeContent(Selection selection, Rect initialBounds, Rect finalBounds)
        {
            // When the selection contains a scan, the shape manager recalculates the area before
            // the change and then the area after it. Otherwise only the selected items and their
            // group members are refreshed.
            if (selection.Contains<ScanLayoutInfo>())
            {
                //Scans need the whole layout recalculated to update the content view
                this.LayoutManager.Renderer.ShapeManager.RecalculateShapeContent(initialBounds);
                this.LayoutManager.Renderer.ShapeManager.RecalculateShapeContent(finalBounds);
            }
            else
            {
                foreach (ISelectable selectedObject in selection)
                {
                    RefreshContent(selectedObject);
                }
            }
        }

        protected void NotifySelectionModified(Selection selection)
        {
            // Publishes the same Selection instance the action holds, not a copy.
            ServiceManager.GetService<IEventAggregator>().GetEvent<SelectionModifiedEvent>().Publish(new SelectionEventArgs(selection));
        }

        /// <summary>
        /// Adds dX and dY to each movable item and calls NotifyMove after each Move. A delta of (0,
        /// 0) still triggers the notification.
        /// </summary>
        protected void MoveSelection(Selection selection, double dX, double dY)
        {
            foreach (ISelectable selectable in selection.SelectedItems)
            {
                IMovable selectableMovable = selectable as IMovable;
                if (selectableMovable != null)
                {
                    selectableMovable.Move(dX, dY);
                    selectableMovable.NotifyMove();
                }
            }
        }

        /// <summary>
        /// Scales each scalable item by sX and sY about the shared anchor point.
        /// </summary>
        protected void ScaleSelection(Selection selection, Point anchor, double sX, double sY)
        {
            foreach (ISelectable selectable in selection.SelectedItems)
            {
                IScalable selectableScalable = selectable as IScalable;
                if (selectableScalable != null)
                {
                    selectableScalable.ApplyScale(anchor, sX, sY);
                    selectableScalable.NotifyScale();
                }
            }
        }

        /// <summary>
        /// Rotates each rotatable item by a relative amount about the shared center.
        /// </summary>
        protected void RotateSelection(Selection selection, Point center, double rotation)
        {
            foreach (ISelectable selectable in selection.SelectedItems)
            {
                IRotatable selectableRotatable = selectable as IRotatable;
                if (selectableRotatable != null)
                {
                    selectableRotatable.Rotate(rotation, center);
                    selectableRotatable.NotifyRotate();
                }
            }
        }

        /// <summary>
        /// Sets an absolute rotation on each rotatable item. No center is passed, so each item
        /// applies it in its own way.
        /// </summary>
        protected void SetSelectionRotation(Selection selection, double rotation)
        {
            foreach (ISelectable selectable in selection.SelectedItems)
            {
                IRotatable selectableRotatable = selectable as IRotatable;
                if (selectableRotatable != null)
                {
                    selectableRotatable.SetRotation(rotation);
                    selectableRotatable.NotifyRotate();
                }
            }
        }
    }
}
