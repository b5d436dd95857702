/*
 * An empty payload for shell window events, used only as a type.
 */
using System;

namespace ZENRITIX.Core.Events
{
    public class ShellWindowEventArgs : EventArgs
    {
        #region Constructors

        public  ShellWindowEventArgs()
        {

        }

        #endregion
    }
}
