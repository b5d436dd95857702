/*
 * Holds a delegate strongly, or weakly through its target object so that a subscriber can be
 * collected while still subscribed. Target rebuilds the delegate while the object lives and gives
 * null once it has been collected.
 */
using System;
using System.Reflection;

namespace ZENRITIX.Core.Events
{
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate strongDelegate;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null) throw new ArgumentNullException(nameof(@delegate));
            if (keepReferenceAlive || @delegate.Target == null)
            {
                // A static method has no target to lose, so it is held as it is.
                strongDelegate = @delegate;
            }
            else
            {
                weakTarget = new WeakReference(@delegate.Target);
                method = @delegate.Method;
                delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (strongDelegate != null)
                {
                    return strongDelegate;
                }
                object target = weakTarget.Target;
                if (target == null)
                {
                    return null;
                }
                return Delegate.CreateDelegate(delegateType, target, method);
            }
        }
    }
}
