/*
 * Event data for GateEditorViewModel.ElementSelected, carrying the selected element, or null when
 * the selection has no single element.
 */
using System;
using Milabex.WPF.Core;
using Milabex.WPF.Controls.GraphEditor;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class ElementSelectedEventArgs : EventArgs
    {
        public ElementViewModel Element { get; private set; }

        public ElementSelectedEventArgs(ElementViewModel element)
        {
            Element = element;
        }
    }
}
