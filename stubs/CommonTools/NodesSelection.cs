// Stand-in for the CommonTools tree-list library, which is not served: only NodesSelection, which
// Floormap3D's calibration list (Forms.Controls.LoadCalibration) is handed by its designer.
using System.Collections.Generic;

namespace CommonTools
{
    /// <summary>
    /// The nodes selected in a tree list, in the order they were selected.
    /// </summary>
    public class NodesSelection : List<object>
    {
    }
}
