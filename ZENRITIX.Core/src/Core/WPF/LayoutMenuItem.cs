/*
 * Describes one entry in a menu tree: its display name, image path, command, optional child
 * entries, and check state. Every property is a plain field wrapper. The class does not implement
 * change notification, so a binding reads each value when the binding is set up. ToString returns
 * Name, so an item shown without a template displays its name.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace ZENRITIX.Core.WPF
{
    public class LayoutMenuItem
    {
        private string name;

        private string imageSource;

        private ICommand command;

        /// <summary>
        /// Null unless a caller assigns a list; the class never creates one, so submenus exist only
        /// when a list is supplied.
        /// </summary>
        private IList<LayoutMenuItem> children;

        private bool isCheckable;

        /// <summary>
        /// Stored independently of IsCheckable; nothing here prevents checking an item that is not
        /// checkable.
        /// </summary>
        private bool isChecked;

        public LayoutMenuItem()
        {
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string ImageSource
        {
            get
            {
                return imageSource;
            }

            set
            {
                imageSource = value;
            }
        }

        public ICommand Command
        {
            get
            {
                return command;
            }

            set
            {
                command = value;
            }
        }

        public IList<LayoutMenuItem> Children
        {
            get
            {
                return children;
            }

            set
            {
                children = value;
            }
        }

        public bool IsCheckable
        {
            get
            {
                return isCheckable;
            }

            set
            {
                isCheckable = value;
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }

            set
            {
                isChecked = value;
            }
        }

        /// <summary>
        /// Returns null when Name was never set.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
