/*
 * Defines a publish/subscribe event carrying a rotation value together with a document item view
 * model. Both values are fixed by the constructor and cannot be set from outside.
 */
using Milabex.Core.Graphics.OpenGL;
using System;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.ViewModels;

namespace ZENRITIX.CoreModules.Events
{
    public class CompassEventArgs : EventArgs
    {
        public double Rotation { get; private set; }
        public DocumentItemViewModel TargetDocument { get; private set; }

        public CompassEventArgs(DocumentItemViewModel targetDocument, double rotation)
        {
            TargetDocument = targetDocument;
            Rotation = rotation;
        }
    }

    public class CompassRotationChangedEvent : PubSubEvent<CompassEventArgs>
    {
    }
}
