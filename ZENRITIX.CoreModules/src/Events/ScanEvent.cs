/*
 * Defines the argument classes and publish/subscribe events that report changes to scans. Four of
 * the six events reuse ScanEventArgs, which carries only the Scan. The reprocessing-started event
 * also carries a Layout and an Inspection. The target-changed event bundles the scan with its
 * layout info, the layout home view model, a view and two points. Every property is assigned once
 * in its constructor and has a private setter.
 */
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.Data.EF;
using ZENRITIX.Core.Events;
using System;
using System.Windows;
namespace ZENRITIX.CoreModules.Events
{
    public class ScanEventArgs : EventArgs
    {
        public Scan Scan { get; private set; }

        public ScanEventArgs(Scan scan)
        {
            Scan = scan;
        }
    }

    public class ScanReprocessingEventArgs: EventArgs
    {
        public Scan Scan { get; private set; }
        public Layout Layout { get; private set; }
        public Inspection Inspection { get; private set; }

        public ScanReprocessingEventArgs(Scan scan, Layout layout, Inspection inspection)
        {
            Scan = scan;
            Layout = layout;
            Inspection = inspection;
        }
    }

    /// <summary>
    /// Indicates that the pointer position over a scan has changed.
    /// </summary>
    public class ScanTargetEventArgs : EventArgs
    {
        public Scan Scan { get; private set; }
        public ScanLayoutInfo ScanLayoutInfo { get; private set; }
        public LayoutHomeViewModel LayoutHomeViewModel { get; private set; }
        public View View { get; private set; }
        /// <summary>
        /// Position and CursorPosition are two separate points given by the publisher; this class
        /// neither relates nor converts them.
        /// </summary>
        public Point Position { get; private set; }
        public Point CursorPosition { get; private set; }

        public ScanTargetEventArgs(Scan scan, ScanLayoutInfo scanLayoutInfo, LayoutHomeViewModel layoutHomeViewModel, View view, Point position, Point cursorPosition)
        {
            Scan = scan;            
            ScanLayoutInfo = scanLayoutInfo;
            LayoutHomeViewModel = layoutHomeViewModel;            
            View = view;
            Position = position;
            CursorPosition = cursorPosition;
        }
    }

    /// <summary>
    /// Indicates that the pointer position over a scan has changed.
    /// </summary>
    public class ScanTargetChangedEvent : PubSubEvent<ScanTargetEventArgs>
    {
    }

    public class ScanRenamedEvent : PubSubEvent<ScanEventArgs>
    {
    }

    public class ScanReprocessedEvent : PubSubEvent<ScanEventArgs>
    {
    }

    public class ScanReprocessingStartedEvent : PubSubEvent<ScanReprocessingEventArgs>
    {
    }

    public class ScanReprocessingFinishedEvent : PubSubEvent<ScanEventArgs>
    {
    }

    /// <summary>
    /// Has the same payload type as ScanReprocessingFinishedEvent but is a separate class, so the
    /// two are distinct events.
    /// </summary>
    public class ReprocessingFinishedEvent : PubSubEvent<ScanEventArgs>
    {
    }
}
