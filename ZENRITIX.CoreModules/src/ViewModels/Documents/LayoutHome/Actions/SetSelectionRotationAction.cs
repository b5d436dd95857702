/*
 * Rotates the selected items and can undo the rotation. The constructor clones the selection and
 * records its bounds and the RotationZ of each scan in it. ExecuteCore applies the rotation
 * through SetSelectionRotation and records the resulting bounds. UnExecuteCore writes the stored
 * scan rotations back and calls NotifyRotate on every rotatable item. Both recalculate shape
 * content from the initial and final bounds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions
{
    public class SetSelectionRotationAction : LayoutAction
    {
        /// <summary>
        /// Keyed by the ScanLayoutInfo object, and only scans are recorded. RestoreSelectionState
        /// walks the same cloned selection, so each lookup finds the entry that SaveSelectionState
        /// wrote.
        /// </summary>
        private Dictionary<Object,double> storedRotations;
        private Selection selection;
        private double rotation;

        private Rect initialBounds;
        /// <summary>
        /// Assigned only in ExecuteCore, so UnExecuteCore relies on running after it.
        /// </summary>
        private Rect finalBounds;

        public SetSelectionRotationAction(LayoutManager layoutManager, Selection selection, double rotation)
            : base(layoutManager)
        {
            this.Name = TranslationManager.Instance.Translate("Rotate_selection");
            this.selection = selection.Clone();

            this.selection.CalculateBounds();
            this.initialBounds = this.selection.WorldBounds.Value;

            this.rotation = rotation;
            SaveSelectionState();
        }

        protected override void ExecuteCore()
        {
            SetSelectionRotation(selection, rotation);

            finalBounds = selection.WorldBounds.Value;
            NotifySelectionModified(selection);
            LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, initialBounds, finalBounds);
        }

        protected override void UnExecuteCore()
        {
            RestoreSelectionState();

            foreach (ISelectable item in selection.SelectedItems)
            {
                if (item is IRotatable)
                    (item as IRotatable).NotifyRotate();
            }

            LayoutManager.ForceDraw();

            RecalculateShapeContent(selection, initialBounds, finalBounds);
        }

        private void SaveSelectionState()
        {
            storedRotations = new Dictionary<object, double>();
            foreach (ISelectable item in selection.SelectedItems)
            {
                if (item is ScanLayoutInfo)
                {
                    ScanLayoutInfo scan = item as ScanLayoutInfo;
                    storedRotations[scan] = scan.RotationZ;
                }
            }
        }

        private void RestoreSelectionState()
        {
            foreach (ISelectable item in selection.SelectedItems)
            {
                if (item is ScanLayoutInfo)
                {
                    ScanLayoutInfo scan = item as ScanLayoutInfo;
                    scan.RotationZ = storedRotations[scan];  
                    // Bounds are recomputed before the change is raised, so listeners see the
                    // restored orientation.
                    scan.RecalculateBounds();
                    scan.RaiseBoundsChanged();
                }
            }
        }

    }
}
