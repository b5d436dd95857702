/*
 * An exception that carries only a message, handed straight to the base class.
 */
#region Includes

using System;

#endregion

namespace ZENRITIX.Core.Scripting
{
    public class FrameworkException : Exception
    {
        public FrameworkException(string message) : base(message)
        {
        }
    }
}
