/*
 * Defines a publish/subscribe event whose payload is a plain EventArgs carrying no data.
 */
using ZENRITIX.Core.Events;
using System;

namespace ZENRITIX.CoreModules.Events
{
    public class TextureLoaderJobsWaitingEvent : PubSubEvent<EventArgs>
    {
        public TextureLoaderJobsWaitingEvent()
        {
        }
    }
}
