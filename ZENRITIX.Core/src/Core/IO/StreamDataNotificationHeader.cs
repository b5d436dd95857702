/*
 * Header of four unsigned 16-bit sizes, each limited to 0–65535, plus double start coordinates and
 * orientation and an Int32 device type; marked serializable.
 */
using System;

namespace ZENRITIX.Core.IO
{
    /// <summary>
    /// Pipe-to-Client messages
    /// </summary> 
    [Serializable()]
    public struct StreamDataNotificationHeader
    {
        public UInt16 DataWidth;
        public UInt16 DataHeight;
        public UInt16 ActualWidth;
        public UInt16 ActualHeight;
        public double StartPositionX;
        public double StartPositionY;
        public double Orientation;
        public Int32 DeviceType;
    }
}
