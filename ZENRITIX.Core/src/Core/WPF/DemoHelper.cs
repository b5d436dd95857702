/*
 * Shows a modal OK-only message box saying that the requested feature is unavailable in the
 * demonstration version, along with sales contact details. The call blocks until the user
 * dismisses the box.
 */
using System.Windows;

namespace ZENRITIX.Core.WPF
{
    public static class DemoHelper
    {
        public static void ShowDemoOnly()
        {
            MessageBox.Show("This feature is not available in the Demonstration Version.\r\n\r\nPlease contact Example Vendor Ltd. for sales information.\r\nBy email : sales@vendor.example\r\nOr phone : +44 (0) 1632 960000.\r\nOr fax : +44 (0) 1632 960001", "Feature not available in Demonstration Version", MessageBoxButton.OK);
        }
    }
}
