/*
 * Event data for GraphChanged; it carries no values, so the event itself is the signal.
 */
using System;

namespace ZENRITIX.CoreModules.Controls.GateEditor
{
    public class GraphChangedEventArgs : EventArgs
    {
        public GraphChangedEventArgs()
        {
        }
    }
}
