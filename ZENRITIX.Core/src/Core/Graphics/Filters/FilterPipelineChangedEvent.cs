/*
 * Payload types and event keys for pipeline-level and per-filter notifications in the aggregator.
 */
using ZENRITIX.Core.Events;
using ZENRITIX.Core.VolumeInspector;
using System;
using System.Windows;

namespace ZENRITIX.Core.Graphics.Filters
{
    public class FilterPipelineEventArgs : EventArgs
    {
        public FilterPipelineEventArgs(FilterPipeline filterPipeline)
        {
            this.FilterPipeline = filterPipeline;
        }

        public FilterPipeline FilterPipeline
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// This payload names the pipeline, the changed filter and whether the change is still in
    /// progress. Filter and FilterControl publish it.
    /// </summary>
    public class FilterChangedEventArgs : EventArgs
    {
        #region Constructors

        public FilterChangedEventArgs(FilterPipeline filterPipeline, Filter filter, bool isIntermediateEvent)
        {
            this.FilterPipeline = filterPipeline;
            this.Filter = filter;
            this.IsIntermediateEvent = isIntermediateEvent;
        }

        #endregion

        #region FilterPipeline

        public FilterPipeline FilterPipeline
        {
            get;
            private set;
        }

        #endregion
        #region Filter

        public Filter Filter
        {
            get;
            private set;
        }

        public bool IsIntermediateEvent
        {
            get;
            private set;
        }
        #endregion
    }

    /// <summary>
    /// FilterPipeline publishes this after each add, remove, reorder or load. Because each event
    /// class is a separate aggregator key, subscribers receive only the kind they asked for.
    /// </summary>
    public class FilterPipelineChangedEvent : PubSubEvent<FilterPipelineEventArgs>
    {

    }

    public class FilterPipelineFilterChangedEvent : PubSubEvent<FilterChangedEventArgs>
    {

    }

    /// <summary>
    /// This event shares its payload type with FilterPipelineChangedEvent but is a separate key, so
    /// its subscribers do not receive change notifications.
    /// </summary>
    public class FilterPipelineActivatedEvent : PubSubEvent<FilterPipelineEventArgs>
    {

    }
}
