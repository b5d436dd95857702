/*
 * Event data that carries the scans selected at one moment and exposes them read-only.
 */
using ZENRITIX.Data.EF;
using System;
using System.Collections.Generic;

namespace ZENRITIX.Data.Model
{
    public class ScanSelectionEventArgs : EventArgs
    {
        IReadOnlyList<Scan> selectedScans;
        public ScanSelectionEventArgs(List<Scan> selectedScans)
        {
            // The list is stored by reference, so later changes made by the caller show through
            // SelectedScans.
            this.selectedScans = selectedScans;
        }

        public IReadOnlyList<Scan> SelectedScans => selectedScans;
    }
}
