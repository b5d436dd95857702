/*
 * Holds a named scan group for a layout and a device, with a session index and its layer names
 * kept as one string.
 */
using System;

namespace ZENRITIX.Data.EF
{
    [Serializable]
    public class ScanGroup
    {
        public int Id { get; set; }

        public int LayoutId { get; set; }

        public int DeviceId { get; set; }

        public string Name { get; set; }

        public int SessionIndex { get; set; }

        public string LayerNames { get; set; }

        /// <summary>
        /// Makes a shallow copy with Id reset to 0.
        /// </summary>
        public ScanGroup Clone()
        {
            var copy = (ScanGroup)MemberwiseClone();
            copy.Id = 0;
            return copy;
        }
    }
}
