/*
 * Lets gates from the gate list be dropped onto the NewAScanViewerViewModel graph. A gate that is
 * already on the graph is rejected. DragOver shows Move for a new gate and None for a duplicate,
 * and Drop adds the gate at the drop position. Dragged data that is not a GateInfo is ignored by
 * both methods.
 */
using ZENRITIX.CoreModules.ViewModels.Tools;
using Milabex.WPF.DragDrop;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    /// <summary>
    /// Drop handler needed to allow gates to be dropped from the Gate List onto the graph
    /// </summary>
    public class GateDropHandler : IDropTarget
    {
        /// <summary>
        /// Set once by the constructor and used by both drag callbacks to query and change the
        /// graph.
        /// </summary>
        public NewAScanViewerViewModel viewModel;

        public GateDropHandler(NewAScanViewerViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            GateInfo gate = dropInfo.Data as GateInfo;

            // For data that is not a GateInfo, Effects is left as the drag-drop library set it.
            if (gate != null)
            {
                if (!viewModel.GraphContainsGate(gate))
                {
                    dropInfo.Effects = DragDropEffects.Move;
                }
                else
                {
                    dropInfo.Effects = DragDropEffects.None;
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            GateInfo gate = dropInfo.Data as GateInfo;

            if (gate != null)
            {
                // Drop checks for duplicates again on its own, so the gate is never added twice
                // even if Drop is reached without a matching DragOver.
                if (!viewModel.GraphContainsGate(gate))
                {
                    viewModel.AddGateToGraph(gate, dropInfo.DropPosition);
                }
            }
        }
    }
}
