/*
 * Records which report item is selected, as its type plus its id, in a serializable value type.
 */
using System;

namespace ZENRITIX.CoreModules.Reporting
{
    [Serializable]
    public struct SelectedReportItemState
    {
        public Type SelectedItemType;

        public int SelectedItemId;

        public SelectedReportItemState(Type selectedItemType, int selectedItemId)
        {
            SelectedItemType = selectedItemType;
            SelectedItemId = selectedItemId;
        }
    }
}
