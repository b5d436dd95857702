/*
 * Defines a publish/subscribe event whose arguments carry one object that has attachments, set in
 * the constructor and read-only to other code.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using ZENRITIX.Core.Graphics;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class AttachmentTargetActivatedEventArgs : EventArgs
    {
        public IHasAttachments AttachmentTarget { get; private set; }

        public AttachmentTargetActivatedEventArgs(IHasAttachments attachmentTarget)
        {
            AttachmentTarget = attachmentTarget;
        }
    }

    public class AttachmentTargetActivatedEvent: PubSubEvent<AttachmentTargetActivatedEventArgs>
    {

    }
}
