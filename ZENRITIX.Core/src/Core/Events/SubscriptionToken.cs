using System;

namespace ZENRITIX.Core.Events
{
    /// <summary>
    /// A handle for one subscription, identified by a new Guid and holding a callback that removes
    /// the subscription.
    /// </summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid _token;
        private Action<SubscriptionToken> _unsubscribeAction;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            _unsubscribeAction = unsubscribeAction;
            _token = Guid.NewGuid();
        }

        #region IEquatable<SubscriptionToken> Members

        /// <summary>
        /// Indicates whether the current token is equal to another one.
        /// </summary>
        /// <param name="other">A SubscriptionToken to compare with this one.</param>
        /// <returns>True if the current token is equal to the <paramref name="other"/> parameter; otherwise, false.</returns>
        public bool Equals(SubscriptionToken other)
        {
            if (other == null)
            {
                return false;
            }
            // Two tokens are equal only when they hold the same Guid, and a null argument gives
            // false.
            return Equals(_token, other._token);
        }

        #endregion

        /// <summary>
        /// Indicates whether the current token is equal to another one.
        /// </summary>
        /// <param name="obj">A SubscriptionToken to compare with this one.</param>
        /// <returns>True if the current token is equal to the <paramref name="obj"/> parameter; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // An object of another type becomes null through the as cast and so compares unequal.
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as SubscriptionToken);
        }

        // override object.GetHashCode

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns>A hash code for the current SubscriptionToken.</returns>
        public override int GetHashCode()
        {
            // The hash comes from the Guid, which keeps it consistent with Equals.
            return _token.GetHashCode();
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the instance of the token, automatically unsubscribing the handler that relates to the token.
        /// </summary>
        public virtual void Dispose()
        {
            // The callback is cleared after it runs, so disposing a second time does not
            // unsubscribe again.
            if (_unsubscribeAction != null)
            {
                _unsubscribeAction(this);
                _unsubscribeAction = null;
            }
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
