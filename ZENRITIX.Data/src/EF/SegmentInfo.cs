/*
 * Holds a named segment record that links a layout, a scan layout info, a group, a plate and a
 * track by integer ids, with a drawing order.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class SegmentInfo
    {
        public int Id { get; set; }

        public int LayoutId { get; set; }

        public int ScanLayoutInfoId { get; set; }

        public int GroupId { get; set; }

        public int PlateId { get; set; }

        public int TrackId { get; set; }

        public int ZIndex { get; set; }

        public string Name { get; set; }
    }
}
