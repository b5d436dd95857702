/*
 * Event payload that pairs a Scan with a WPF Point. Both values are set only by the constructor,
 * because the setters are private, so handlers cannot change them.
 */
using System;
using System.Windows;

namespace ZENRITIX.Framework.Events
{
    public class ScanTargetEventArgs : EventArgs
    {
        public Scan Scan { get; private set; }

        public Point Position { get; private set; }

        public ScanTargetEventArgs(Scan scan, Point position)
        {
            this.Scan = scan;
            this.Position = position;
        }
    }
}
