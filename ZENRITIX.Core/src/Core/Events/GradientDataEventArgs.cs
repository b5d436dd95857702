/*
 * Payload for gradient events, carrying the gradient and whether the change is still in progress.
 */
using ZENRITIX.Core.Controls;
using System;

namespace ZENRITIX.Core.Events
{
    public class GradientDataEventArgs : EventArgs
    {
        #region Constructors

        public GradientDataEventArgs(GradientData gradientData, bool isIntermediateEvent)
        {
            this.GradientData = gradientData;
            this.IsIntermediateEvent = isIntermediateEvent;
        }

        #endregion

        #region GradientData

        public GradientData GradientData
        {
            get;
            private set;
        }

        #endregion
        #region IsIntermediateEvent

        /// <summary>
        /// When true, more changes are expected; when false, the event reports a final value.
        /// </summary>
        public bool IsIntermediateEvent
        {
            get;
            private set;
        }

        #endregion
    }
}
