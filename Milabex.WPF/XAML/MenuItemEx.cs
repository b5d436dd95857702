using System;
using System.Windows.Controls;
using Milabex.WPF.Core;

namespace Milabex.WPF.XAML
{
    /// <summary>
    /// A menu item with an id, built in code by the shell and the modules.
    /// </summary>
    public class MenuItemEx : MenuItem
    {
        public MenuItemEx(string id, string header)
        {
            Id = id;
            Header = header;
        }

        public MenuItemEx(string id, string header, Action<object> action, object param) : this(id, header)
        {
            if (action != null)
                Command = new DelegateCommand(action);
            CommandParameter = param;
        }

        public string Id { get; set; }

        /// <summary>
        /// Adds a sub item.
        /// </summary>
        public void Add(MenuItemEx item)
        {
            Items.Add(item);
        }
    }
}
