/*
 * Describes one layout context menu entry as plain settable data: its header text, icon image,
 * command and command parameter, plus child entries that form a submenu.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
    public class LayoutContextMenuItem
    {
        public string Header { get; set; }

        public Image Icon { get; set; }

        public ICommand Command { get; set; }

        public object Parameter { get; set; }

        public IEnumerable<LayoutContextMenuItem> Children { get; set; }
    }
}
