/*
 * Selects a scan by inspection and scan id, clears the selection, or sets the cursor.
 */
using Milabex.WPF.Services;
using System.Windows.Input;

namespace ZENRITIX.Core.Services
{
    public interface ILocationExplorerService
    {
        void SelectScan(int inspectionId, int scanId);
        void ClearSelection();
        void SetCursor(Cursor cursor);
    }
}
