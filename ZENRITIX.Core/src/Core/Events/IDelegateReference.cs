/*
 * Declares a holder that exposes a delegate through Target.
 */
using System;

namespace ZENRITIX.Core.Events
{
    public interface IDelegateReference
    {
        Delegate Target { get; }
    }
}
